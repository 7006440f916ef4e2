/*
 * Generates the designer output of a node that holds a web panel's actions: layout markup, HTML
 * form markup, toolbar variables and generated event code. The Render property decides the form.
 * With gxui the node emits a toolbar control bound to an SDT variable, fills it in a LoadOptions
 * routine called from Load, and dispatches clicks in an ExecuteAction event keyed by each action's
 * internal name. With Default it lays the actions out in left and right table cells and leaves
 * security code to the base class. Control, variable and event names come from the ids declared in
 * the class attributes. The layout transformations find this node's slot in the layout definition
 * through LayoutSlotName and put the generated markup into the matching XML nodes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using System.Linq;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System.ComponentModel;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UI.Controls;
using Jalnora.SELDAZO.ObjectDesigner.UI.Controls.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UI.Controls.Editors;
using Jalnora.SELDAZO.ObjectDesigner.Exceptions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(Icons), InternalNameVisible = false)]
    [ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "ResponsiveTable_ContainerNode_{InternalName}", true)]
    [ControlDef("ActionsContainerTableLeft", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "ActionsContainerTableLeft_{InternalName}", true)]
    [ControlDef("ActionsContainerTableRight", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "ActionsContainerTableRight_{InternalName}", true)]
    [ControlDef("ActionsToolbar", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "{InternalName}_Toolbar", false)]
    [VariableDef("MenuOption", VariableVisibilityType_Enum.Server, "{InternalName}_ToolbarMenu", isStandarSnippet: true)]
    [VariableDef("ToolbarOption", VariableVisibilityType_Enum.Server, "{InternalName}_ToolbarOption", isStandarSnippet: true)]
    [VariableDef("ToolbarOptions", VariableVisibilityType_Enum.Server, "{InternalName}_ToolbarOptions", isStandarSnippet: true)]
    [MethodDefAttribute("LoadOptions", MethodType_Enum.Load, MethodVisibilityType_Enum.Private, eventHandlerString: "'E_LoadOptions({InternalName})'", keepUserParameters: true)]
    [MethodDefAttribute("ExecuteAction", MethodType_Enum.WebEvent, MethodVisibilityType_Enum.Private, eventHandlerString: "{InternalName}_Toolbar.ButtonPressed", keepUserParameters: true)]
    public partial class ActionsNode : BaseDesignerNode,
                               IAbstractWebFormGenerator,
                               IWebFormGenerator,
                               IVariablesGenerator,
                               IMethodsGenerator, IInitialize, INodeIsVisibleProperty, IDynamicLayoutContentNode
    {

        #region Private Methods

        // Returns false for any method definition passed in; the argument is not inspected.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        // Returns null for every method, so this node supplies no parameter list for LoadOptions
        // or ExecuteAction.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // Resolves the enclosing grid lazily. When nothing is cached and the parent is a GridNode,
        // the parent is cached and returned. Once a value is cached, by this getter or by the
        // setter, it is returned without checking Parent again. When the parent is not a grid, the
        // getter returns null and tries again on the next call. GetEnabledStandardActions uses
        // that null to leave out grid export actions.
        internal GridNode ParentGridNode
        {
            get
            {
                if (_parentGridNode == null)
                {
                    if (Parent is GridNode)
                        _parentGridNode = (GridNode)Parent;
                }
                return _parentGridNode;
            }
            set { _parentGridNode = value; }
        }

        #endregion

        #region Public Properties

        // Only ActionNode children, as returned by GetChildrenByType; ActionGroupNode children are
        // not included, and the LoadOptions code walks groups separately.
        public IEnumerable<ActionNode> Actions { get { return GetChildrenByType<ActionNode>(); } }

        #endregion

        #region Node Definition

        // Chooses the output style. gxui produces a toolbar user control and Default a plain table
        // of action markup. IsVisibleProperty decides whether the property grid shows it.
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition]
        [DefaultValue("Default")]
        [Category("Appearance")]
        public RenderEnum Render
        {
            get { return GetPropertyValue<RenderEnum>("Render"); }
            set { SetPropertyValue("Render", value); }
        }

        // Name of the actions slot in the layout definition that this node fills. Every layout
        // lookup below compares it with a LayoutDefinitionActionsNode's InternalName. It is
        // read-only in the property grid, so users cannot edit it there.
        [ReadOnly(true)]
        [DefaultValue("")]
        [NodePropertyDefinition]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue<string>("LayoutSlotName", value); }
        }
        #endregion

        #region INodeIsVisibleproperty

        // Render is shown only when the root web form uses the gxui generator. This requires
        // RootElement to be a WebFormNode: otherwise the as-cast yields null and the member access
        // throws. Any other property name has no resolver and raises WebPanelDesignerException,
        // formatted with the name and the node path.
        public virtual bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Render":
                    return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator ==
                        WebFormGenerators_Enum.gxui);
                default:
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }
        #endregion

        #region IInitialize
        // Only the Load event under gxui rendering gets a line: a Do call to the generated
        // LoadOptions routine, so the toolbar SDT is filled when the page loads. Every other
        // event, and Default rendering, returns an empty string.
        string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            StringBuilder code = new StringBuilder();
            switch (event_type)
            {
                case Event_Type.Load:
                    if (this.Render == RenderEnum.gxui)
                    {
                        code.AppendLine("Do " + base.GetEventNameFromId("LoadOptions"));
                    }
                    break;
                case Event_Type.WebEvent:
                case Event_Type.Refresh:
                default:
                    break;
            }
            return code.ToString();
        }

        #endregion


        #region IVariableGenerator

        // Declares the three variables the gxui toolbar needs. Each is created in the web panel's
        // variable collection and typed by parsing the gxuiToolbar or gxuiToolbarItem type name.
        // The string given to FormVariable is the VariableDef id that GetVariableNameFromId later
        // maps to the real name. This is an iterator, so Render is read when the sequence is
        // enumerated, not when the method is called. Default rendering yields nothing, and
        // varParts.KBObject must be a WebPanel.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
        {
            ActionsNode enclosingThis = this;
            if (enclosingThis.Render == RenderEnum.gxui)
            {
                WebPanel rootWebPanel = (varParts.KBObject as WebPanel);

                Variable actionsToolbarOptions = new Variable(rootWebPanel.Variables);
                DataType.ParseInto(rootWebPanel.Model, "gxuiToolbar", actionsToolbarOptions);
                yield return new FormVariable(actionsToolbarOptions, "ToolbarOptions");

                // ToolbarOption holds the item built for one action and MenuOption the item for
                // one action group. Both use the item type because groups go into Buttons just
                // like buttons do.
                Variable optionVariable = new Variable(rootWebPanel.Variables);
                DataType.ParseInto(rootWebPanel.Model, "gxuiToolbarItem", optionVariable);
                yield return new FormVariable(optionVariable, "ToolbarOption");

                Variable menuVariable = new Variable(rootWebPanel.Variables);
                DataType.ParseInto(rootWebPanel.Model, "gxuiToolbarItem", menuVariable);
                yield return new FormVariable(menuVariable, "MenuOption");
            }
        }

        #endregion

        #region IWebFormGenerator

        // Builds the abstract layout: a full-width responsive table with one row that holds a left
        // cell and a right cell of actions. With no children it returns an empty string.
        // ApplyTransformation calls it only when ActionNode children exist, because it parses the
        // result as XML.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb;

            sb = new StringBuilder();

            if (this.Children.Count() > 0)
            {
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ActionsContainerResponsiveTable"), "LanviRaTable_FullWidth"));
                sb.Append(WebLayoutHelper.BeginTableRow());
                // Left is emitted before Right, so left actions come first in the row. A region
                // without actions adds no cell at all.
                AddActionsByRegion("ActionsContainerTableLeft", ref sb, webFormPart, Region_Enum.Left);
                AddActionsByRegion("ActionsContainerTableRight", ref sb, webFormPart, Region_Enum.Right);
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());
            }

            return sb.ToString();
        }

        // Appends one cell holding a nested single-row table, with one cell per action of the
        // given region, in child order. Every child is read as an IWebFormAction: a child that
        // does not implement it turns into null through the as-cast, and the Region access then
        // throws. The region also picks the container class: Left gets the left class and any
        // other region gets the right class.
        private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
        {
            IEnumerable<BaseDesignerNode> actionsByRegions;
            string tableClass;

            actionsByRegions = this.Children.Where(action => (action as IWebFormAction).Region == region);

            tableClass = region == Region_Enum.Left
                ? "LanviRaTableActionsLeftContainer"
                : "SELDAZOTableActionsRightContainer";

            if (actionsByRegions.Count() > 0)
            {
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(tableConstant), tableClass));
                sb.Append(WebLayoutHelper.BeginTableRow());

                foreach (IWebFormAction action in actionsByRegions)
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
        #endregion

        #region HasActionsWithPosition

        // True when any ActionNode child's Position equals region exactly. Unlike
        // GetActionsWithPosition, grid standard actions are not considered.
        public bool HasActionWithPosition(string region)
        {
            if ((this.Actions != null) && (this.Actions.FirstOrDefault(action => action.Position == region) != null))
            {
                return true;
            }
            return false;
        }

        #endregion

        #region IWebFormGenerator

        // Combines this node's IWebFormAction children with the parent grid's export generators
        // that are marked ShouldBeGenerated. Union drops duplicates by default equality and keeps
        // first-seen order, so children come first. Outside a grid, GetEnabledStandardActions
        // returns null and only the children are returned. The result is lazy, so children and
        // flags are read when it is enumerated.
        public IEnumerable<IWebFormAction> GetAllIWebFormActions()
        {
            IEnumerable<IWebFormAction> actions = this.Children.Where(c => (c is IWebFormAction)).Cast<IWebFormAction>();

            if (GetEnabledStandardActions() != null)
            {
                actions = actions.Union(GetEnabledStandardActions());
            }

            return actions;
        }

        // Exact string match on Position, such as "Grid-Associated (Left)". Grid standard actions
        // are included through GetAllIWebFormActions.
        public IEnumerable<IWebFormAction> GetActionsWithPosition(string position)
        {
            return GetAllIWebFormActions().Where(c => c.Position == position);
        }

        // Returns null, not an empty sequence, when the node is not under a GridNode, so callers
        // must test for null as GetAllIWebFormActions does.
        public IEnumerable<IWebFormAction> GetEnabledStandardActions()
        {
            var gridNode = this.ParentGridNode;
            if (gridNode == null)
                return null;
            return gridNode.ExportGenerators.List.Where(x => x.ShouldBeGenerated);
        }

        // Actions whose Position is not one of the layout's available regions, so no region table
        // would otherwise place them. ShouldBeGenerated is not checked here.
        public IEnumerable<IWebFormAction> GetOrphanActions(LayoutObject layoutObject)
        {
            return GetAllIWebFormActions().Where(c => !layoutObject.AvailableActionsRegions.Contains(c.Position));
        }

        // Renders a single-row table of the actions at one position that are marked
        // ShouldBeGenerated, each in a cell with cellClass. For the left grid-associated position,
        // orphan actions are appended after them. For example, with available regions
        // Grid-Associated (Left) and (Right), an action whose position is Top ends up in the left
        // table. Returns null, not an empty string, when no action qualifies, so callers can leave
        // the container out.
        public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject)
        {
            IEnumerable<IWebFormAction> actions;
            StringBuilder sb;

            actions = from x in GetActionsWithPosition(position) where x.ShouldBeGenerated select x;
            if (position == "Grid-Associated (Left)")
            {
                actions = actions.Concat(GetOrphanActions(layoutObject));
            }

            if (actions.Any())
            {
                sb = new StringBuilder();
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
            else
            {
                return null;
            }
        }

        // Builds the HTML form markup. With gxui it is one self-closing Toolbar element bound to
        // the ToolbarOptions variable. With Default it is a table row: the first cell holds Left
        // actions and the right-aligned second cell holds actions of every other region, each in
        // child order. Any other Render value produces an empty string. The direct casts throw
        // InvalidCastException if a child is not an IWebFormAction.
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb;
            RenderEnum actionRenderEnum;

            sb = new StringBuilder();

            actionRenderEnum = this.Render; //it is being called only once here! Do not move this! look later in the method for the switch that uses it

            switch (actionRenderEnum)
            {
                case RenderEnum.gxui:
                    sb.AppendFormat("<gxgxui.Toolbar {0} />", getGxUIToolbarPropertiesString());
                    break;
                case RenderEnum.Default:
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));
                    sb.Append("<TR>");
                    sb.Append("<TD>");

                    IEnumerator<BaseDesignerNode> enumeratorForLeftActions;
                    // The children are enumerated twice, once per cell, and each enumerator is
                    // disposed in finally, the same way a foreach would.
                    enumeratorForLeftActions = this.Children.GetEnumerator();
                    try
                    {
                        while (enumeratorForLeftActions.MoveNext())
                        {
                            IWebFormAction current = (IWebFormAction)enumeratorForLeftActions.Current;
                            if (current.Region == Region_Enum.Left)
                            {
                                sb.Append(current.GetWebForm(webFormPart));
                            }
                        }
                    }
                    finally
                    {
                        if (enumeratorForLeftActions != null)
                        {
                            enumeratorForLeftActions.Dispose();
                        }
                    }

                    sb.Append("</TD>");
                    sb.Append("<TD align=\"right\">");

                    IEnumerator<BaseDesignerNode> enumeratorForRightActions;
                    enumeratorForRightActions = this.Children.GetEnumerator();
                    try
                    {
                        while (enumeratorForRightActions.MoveNext())
                        {
                            IWebFormAction current = (IWebFormAction)enumeratorForRightActions.Current;
                            if (current.Region != Region_Enum.Left)
                            {
                                sb.Append(current.GetWebForm(webFormPart));
                            }
                        }
                    }
                    finally
                    {
                        if (enumeratorForRightActions != null)
                        {
                            enumeratorForRightActions.Dispose();
                        }
                    }

                    sb.Append("</TD>");
                    sb.Append("</TR>");
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
                    break;
            }

            return sb.ToString();
        }

        // Attribute list for the toolbar element: the control name from the ActionsToolbar id,
        // Data bound to the ToolbarOptions variable (written as &amp; because the & prefix must be
        // escaped in XML), and full width. Each attribute ends with a space, which separates it
        // from the next one and from the closing.
        private string getGxUIToolbarPropertiesString()
        {
            StringBuilder gxUIToolbarPropertiesString = new StringBuilder();
            gxUIToolbarPropertiesString.Append("ControlName=\"" + base.GetControlNameFromId("ActionsToolbar") + "\" ");
            gxUIToolbarPropertiesString.AppendFormat("Data=\"&amp;{0}\" ", base.GetVariableNameFromId("ToolbarOptions"));
            gxUIToolbarPropertiesString.Append("Width=\"100%\" ");
            return gxUIToolbarPropertiesString.ToString();
        }
        #endregion

        #region Transformation

        // Puts this node's abstract layout into the actions slot of the layout XML. It parses
        // GetAbstractWebForm and keeps only the inner XML of the root responsive table. That
        // markup goes inside every node matched by the slot's
        // AttributesTableXpathSearchExpression, and each matched node's id becomes this node's
        // responsive table control name. A LayoutDefinitionActionsNode child named LayoutSlotName
        // is required; without one, action is null and the XPath access throws. Nothing happens
        // when there is no ActionNode child.
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            WebFormPart webFormPart;
            string abstractWebForm;
            LayoutDefinitionActionsNode action;

            if (this.GetChildrenByType<ActionNode>().Any())
            {
                webFormPart = this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>();
                XmlDocument abstractWebFormDocument = new XmlDocument();
                abstractWebFormDocument.LoadXml(GetAbstractWebForm(webFormPart));
                // Only the inner XML is taken, so the matched node itself acts as the container
                // table and takes over the responsive table's id.
                abstractWebForm = abstractWebFormDocument.DocumentElement.InnerXml;

                action = layoutNode.Children.FirstOrDefault(n => (n.InternalName == this.LayoutSlotName)) as LayoutDefinitionActionsNode;

                XmlNodeList actionsToReplace = xml.SelectNodes(action.AttributesTableXpathSearchExpression);
                foreach (XmlNode node in actionsToReplace)
                {
                    WebLayoutHelper.SetProperty(node, "id", GetControlNameFromId("ActionsContainerResponsiveTable"));
                    node.InnerXml = abstractWebForm;
                }
            }
        }

        // HTML counterpart of ApplyTransformation: it uses GetWebForm and sets the controlName
        // attribute instead of id.
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (this.GetChildrenByType<ActionNode>().Any())
            {
                var webFormPart = this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>();
                var webFormDocument = new XmlDocument();
                webFormDocument.LoadXml(GetWebForm(webFormPart));
                // Under Default the root is the table, and its rows are taken. Under gxui the root
                // is the childless Toolbar element, so its whole outer XML is kept; its inner XML
                // would be empty and the toolbar would be lost.
                var abstractWebForm = webFormDocument.DocumentElement.HasChildNodes
                    ? webFormDocument.DocumentElement.InnerXml
                    : webFormDocument.DocumentElement.OuterXml;

                var action = layoutNode.Children.FirstOrDefault(n => (n.InternalName == this.LayoutSlotName)) as LayoutDefinitionActionsNode;
                XmlNodeList actionsToReplace = htmlForm.SelectNodes(action.AttributesTableHTMLXpathSearchExpression);
                
                foreach (XmlNode node in actionsToReplace)
                {

                    WebLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("ActionsContainerResponsiveTable"));
                    node.InnerXml = abstractWebForm;

                }
            }
        }

        // Records that the layout slot's AttributesTable control is renamed to this node's
        // responsive table control, which matches the id written by ApplyTransformation. It uses
        // the same slot lookup as above, and an existing entry for that key is overwritten.
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode,
                                                   Dictionary<string, string> controlNameMap, 
                                                   Dictionary<string, string> variableNameMap,
                                                   Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionActionsNode action = layoutNode.Children.FirstOrDefault(n => (n.InternalName == this.LayoutSlotName)) as LayoutDefinitionActionsNode;
            controlNameMap[action.GetControlNameFromId("AttributesTable")] =
                this.GetControlNameFromId("ActionsContainerResponsiveTable");

        }
        #endregion

        #region Code Parsing

        // Writes the toolbar-item code for one action into sbLoadUserControlSDT. When the action
        // has security, its check code goes into securityChecksb. An action is secured when
        // GenerateSecuritySDTLoadCode returns non-null. Its item code is then wrapped in an If on
        // the ActivityList entry at nextSecurityActivityIndexBefore, and the index moves up by
        // one; otherwise it passes through unchanged. The item goes into ToolbarOptions.Buttons
        // when addToMainMenu is true, or else into MenuOption.Items of the group being built.
        private void addActionToLoadEvent(ActionNode ac,
                                          StringBuilder securityChecksb,
                                          StringBuilder sbLoadUserControlSDT,
                                          string tabs,
                                          Int32 nextSecurityActivityIndexBefore,
                                          bool addToMainMenu,
                                          out Int32 nextSecurityActivityIndexAfter)
        {
            string securityCheckLoadSDT;
            bool hasPermission;

            securityCheckLoadSDT = ac.GenerateSecuritySDTLoadCode();
            hasPermission = securityCheckLoadSDT != null;
            nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;

            if (hasPermission)
            {
                securityChecksb.AppendLine("//Check action security before loading");
                securityChecksb.Append(securityCheckLoadSDT);

                sbLoadUserControlSDT.AppendLine(String.Format("If &{0}.Item({1}).IsAuthorized", (this.FormDesignerPart.RootElement as BaseDesignerNode).GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore));

                nextSecurityActivityIndexAfter = nextSecurityActivityIndexAfter + 1;
            }

            sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + " = new()");
            // The Id is the action's InternalName, the same value GenerateExecuteActionCode
            // compares with ButtonPressedId. If the two sides differ, the click reaches no Case.
            sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + ".Id = !\"" + ac.InternalName + "\"");
            sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + ".Text = \"" + ac.Caption + "\"");
            sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + ".Type = gxuiToolbarItemTypes.Button");

            // Only image actions get an Icon, set to the link of the image resolved through the
            // form's model.
            if (ac.Type == ActionTypeEnum.Image)
            {
                sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + ".Icon = " + ac.Image.GetName(this.FormDesignerPart.Model) + ".Link()");
            }

            if (addToMainMenu)
            {
                sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOptions") + ".Buttons.Add(&" + this.GetVariableNameFromId("ToolbarOption") + ")");
            }
            else
            {
                sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + ".Items.Add(&" + this.GetVariableNameFromId("ToolbarOption") + ")");
            }

            if (hasPermission)
            {
                sbLoadUserControlSDT.AppendLine("EndIf");
            }
        }

        // Under gxui rendering the node reports no security code and leaves the index unchanged,
        // because addActionToLoadEvent already writes its actions' checks into the LoadOptions
        // code. Every other rendering uses the base implementation.
        public override bool GetSecurityCode(Int32 beforeIndex, out string loadSDT, out string checkPermission, out Int32 afterIndex)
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


        // Builds the ExecuteAction event body, fired by the toolbar's ButtonPressed. It is a Do
        // Case with one Case per element found by SelectElements(".//Action"), in the order
        // returned. Each Case compares ButtonPressedId with the action's InternalName and inlines
        // that action's main method content. Every selected element must be an ActionNode. Returns
        // null unless Render is gxui.
        [BaseDesignerNodeMethodImplementer("ExecuteAction")]
        public string GenerateExecuteActionCode()
        {
            StringBuilder execute;
            IEnumerator<BaseDesignerNode> en;

            if (this.Render == RenderEnum.gxui)
            {
                execute = new StringBuilder();
                execute.AppendLine("Do Case");
                en = base.SelectElements(".//Action").GetEnumerator();
                try
                {
                    while (en.MoveNext())
                    {
                        ActionNode en_Current = (ActionNode)en.Current;

                        execute.AppendLine("Case " + this.GetControlNameFromId("ActionsToolbar") + ".ButtonPressedId = " + "\"" + en_Current.InternalName + "\"");
                        execute.Append(en_Current.GenerateMainMethodContentForAction());
                        execute.AppendLine();
                    }
                }
                finally
                {
                    if (en != null)
                    {
                        en.Dispose();
                    }
                }
                execute.AppendLine("Endcase");

                return execute.ToString();
            }
            return null;
        }

        // Builds the LoadOptions routine for any Render other than Default; Default gets null.
        // Top-level actions are added first as toolbar buttons. Then each ActionGroupNode becomes
        // a menu item holding its own actions. The security index starts at 1 and is passed
        // through every addActionToLoadEvent call, so each secured action takes the next
        // ActivityList slot. For example, if the first and third of three top-level actions are
        // secured, they use slots 1 and 2 and the index ends at 3.
        [BaseDesignerNodeMethodImplementer("LoadOptions")]
        public string GenerateLoadOptionsCode()
        {
            StringBuilder sbLoadProcedure;
            StringBuilder sbLoadUserControlSDT;
            IEnumerator<ActionNode> actionsEnumerator;
            IEnumerator<ActionGroupNode> actionGroupsEnumerator;
            int ActivityIndex;
            Int32 nextSecurityActivityIndex;
            Int32 nextSecurityActivityIndexAfterAdd;

            if (this.Render != RenderEnum.Default)
            {
                sbLoadProcedure = new StringBuilder();
                sbLoadUserControlSDT = new StringBuilder();

                // The toolbar SDT is created anew at the top, so each run starts from an empty
                // toolbar.
                sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOptions") + " = new()");

                ActivityIndex = 1;
                nextSecurityActivityIndex = ActivityIndex;
                actionsEnumerator = base.GetChildrenByType<ActionNode>().GetEnumerator();
                try
                {
                    while (actionsEnumerator.MoveNext())
                    {
                        ActionNode actionNode = actionsEnumerator.Current;

                        addActionToLoadEvent(actionNode, sbLoadProcedure, sbLoadUserControlSDT, "", nextSecurityActivityIndex, true, out nextSecurityActivityIndexAfterAdd);

                        nextSecurityActivityIndex = nextSecurityActivityIndexAfterAdd;
                    }
                }
                finally
                {
                    if (actionsEnumerator != null)
                    {
                        actionsEnumerator.Dispose();
                    }
                }

                actionGroupsEnumerator = base.GetChildrenByType<ActionGroupNode>().GetEnumerator();
                try
                {
                    while (actionGroupsEnumerator.MoveNext())
                    {
                        ActionGroupNode actionGroupNode = actionGroupsEnumerator.Current;

                        // MenuOption is created anew for each group, so items from the previous
                        // group do not carry over.
                        sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + " = new()");
                        sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + ".Id = !\"" + actionGroupNode.InternalName + "\"");
                        sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + ".Text = \"" + actionGroupNode.Caption + "\"");
                        sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + ".Type = gxuiToolbarItemTypes.Menu");

                        actionsEnumerator = actionGroupNode.GetChildrenByType<ActionNode>().GetEnumerator();
                        try
                        {
                            while (actionsEnumerator.MoveNext())
                            {
                                ActionNode actionNode = actionsEnumerator.Current;

                                addActionToLoadEvent(actionNode, sbLoadProcedure, sbLoadUserControlSDT, "", nextSecurityActivityIndex, false, out nextSecurityActivityIndexAfterAdd);

                                nextSecurityActivityIndex = nextSecurityActivityIndexAfterAdd;
                            }
                        }
                        finally
                        {
                            if (actionsEnumerator != null)
                            {
                                actionsEnumerator.Dispose();
                            }
                        }

                        // A group is added to the toolbar only when at least one of its items was
                        // added. A group with no actions, or one whose guarded items all fail
                        // IsAuthorized at run time, shows no menu.
                        sbLoadUserControlSDT.AppendLine("If &" + this.GetVariableNameFromId("MenuOption") + ".Items.Count>0");
                        sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOptions") + ".Buttons.Add(&" + this.GetVariableNameFromId("MenuOption") + ")");
                        sbLoadUserControlSDT.AppendLine("EndIf\n");
                    }
                }
                finally
                {
                    if (actionGroupsEnumerator != null)
                    {
                        actionGroupsEnumerator.Dispose();
                    }
                }

                // An index above 1 means at least one action was secured, so the authorization
                // procedure is called on ActivityList. The generated code then runs in this order:
                // the per-action security code, then this call, then the toolbar code whose If
                // guards read IsAuthorized.
                if (nextSecurityActivityIndex > 1)
                {
                    sbLoadProcedure.AppendLine("SELDAZOIsAuthorizedActivityList.Call(" + "&" + (this.FormDesignerPart.RootElement as BaseDesignerNode).GetVariableNameFromId("ActivityList") + ")");
                }

                sbLoadProcedure.AppendLine(sbLoadUserControlSDT.ToString());
                return sbLoadProcedure.ToString();
            }

            return null;
        }

        #endregion

        #region IWebFormGenerator - Help

        // Fixed help page id; no node state affects it.
        public override int GetHelpPageId()
        {
            return 19921;
        }

        #endregion


        #region IDynamicLayoutContent

        // True under any non-Default rendering, and also under Default when the parent is a
        // BaseGridNode. HandlesActionInvocation below ignores the parent.
        public bool HandlesActionInitialization
        {
            get { return (this.Render != RenderEnum.Default) || (this.Parent is BaseGridNode); }
        }

        public bool HandlesActionInvocation
        {
            get { return this.Render != RenderEnum.Default; }
        }

        #endregion

        #region IAlwaysRendersImages

        // Both properties depend only on Render being gxui.
        public bool AlwaysRendersImages
        {
            get { return this.Render == RenderEnum.gxui; }
        }

        public bool AlwaysRendersTooltips
        {
            get { return this.Render == RenderEnum.gxui; }
        }

        #endregion

        #region IDynamicLayoutContent

        // Returns the default button class of the layout definition slot that matches
        // LayoutSlotName. It returns null when the parent is not a LayoutContentNode, the slot
        // name is empty, or no LayoutDefinitionActionsNode has that name. The image, text and type
        // getters below use the same lookup and differ only in the property they read.
        internal ClassType GetLayoutDefinedButtonClassValue()
        {
            if ((this.Parent is LayoutContentNode) && (!string.IsNullOrEmpty(this.LayoutSlotName)))
            {
                LayoutDefinitionActionsNode actionsNode = ((this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => ((c is LayoutDefinitionActionsNode) && (((c as LayoutDefinitionActionsNode).InternalName) == (this.LayoutSlotName)))) as LayoutDefinitionActionsNode);
                if (actionsNode != null)
                {
                    return actionsNode.DefaultButtonClass;
                }
            }
            return null;
        }

        internal ClassType GetLayoutDefinedImageClassValue()
        {
            if ((this.Parent is LayoutContentNode) && (!string.IsNullOrEmpty(this.LayoutSlotName)))
            {
                LayoutDefinitionActionsNode actionsNode = ((this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => ((c is LayoutDefinitionActionsNode) && (((c as LayoutDefinitionActionsNode).InternalName) == LayoutSlotName))) as LayoutDefinitionActionsNode);
                if (actionsNode != null)
                {
                    return ((actionsNode as LayoutDefinitionActionsNode).DefaultImageClass);
                }
            }
            return null;
        }

        internal ClassType GetLayoutDefinedTextClassValue()
        {
            if ((this.Parent is LayoutContentNode) && (!string.IsNullOrEmpty(this.LayoutSlotName)))
            {
                LayoutDefinitionActionsNode actionsNode = ((this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => ((c is LayoutDefinitionActionsNode) && (((c as LayoutDefinitionActionsNode).InternalName) == LayoutSlotName))) as LayoutDefinitionActionsNode);
                if (actionsNode != null)
                {
                    return ((actionsNode as LayoutDefinitionActionsNode).DefaultTextClass);
                }
            }
            return null;
        }

        // Returned as object, so callers must cast the slot's DefaultType themselves. It is null
        // under the same conditions as the class getters.
        internal object GetDefaultActionType()
        {

            if ((this.Parent is LayoutContentNode) && (!string.IsNullOrEmpty(this.LayoutSlotName)))
            {
                LayoutDefinitionActionsNode actionsNode = ((this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => ((c is LayoutDefinitionActionsNode) && (((c as LayoutDefinitionActionsNode).InternalName) == LayoutSlotName))) as LayoutDefinitionActionsNode);
                if (actionsNode != null)
                {
                    return ((actionsNode as LayoutDefinitionActionsNode).DefaultType);
                }
            }
            return null;
        }

        #endregion
    }
}

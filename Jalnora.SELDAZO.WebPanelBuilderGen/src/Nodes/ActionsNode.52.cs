/*
 * Turns a web panel's child action buttons and combo menus into generated form markup and event
 * code. When Render is Default, the child actions are laid out as left and right table cells. When
 * Render is gxui, it emits a single toolbar control instead: a generated LoadOptions subroutine
 * fills the toolbar's data variable, and a generated ExecuteAction case block dispatches its
 * button presses. Initialize inserts the call to LoadOptions before the content, and GetVariables
 * declares the three variables both generated blocks use, so all of these depend on the same
 * Render value. The layout methods parse the generated abstract markup and place it into the
 * layout slot named by LayoutSlotName, which the GetLayoutDefined helpers also read their defaults
 * from.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Selection;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("Actions", false, @"LanviRa.Resources.Icons, Actions", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [ControlDef("ActionsContainerTableRight", ControlType_Enum.Table, ControlVisibilityType_Enum.Content, "ActionsContainerTableRight_{InternalName}", true)]
    [ControlDef("ActionsContainerTableLeft", ControlType_Enum.Table, ControlVisibilityType_Enum.Content, "ActionsContainerTableLeft_{InternalName}", true)]
    [ControlDef("ActionsToolbar", ControlType_Enum.Table, ControlVisibilityType_Enum.Content, "{InternalName}_Toolbar", false)]
    [ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Content, "ResponsiveTable_ContainerNode_{InternalName}", true)]
    [VariableDef("ToolbarOption", VariableVisibilityType_Enum.Event, "{InternalName}_ToolbarOption", true)]
    [VariableDef("ToolbarOptions", VariableVisibilityType_Enum.Event, "{InternalName}_ToolbarOptions", true)]
    [MethodDef("ExecuteAction", MethodType_Enum.Interface, MethodVisibilityType_Enum.Content, "{InternalName}_Toolbar.ButtonPressed", true)]
    [MethodDef("LoadOptions", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Content, "'E_LoadOptions({InternalName})'", true)]
    [VariableDef("MenuOption", VariableVisibilityType_Enum.Event, "{InternalName}_ToolbarMenu", true)]
    public partial class ActionsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IInitialize, IBaseDesignerNode, INodeIsVisibleProperty, IDynamicLayoutContentNode
    {
        #region Properties

        // Chooses between the table layout and the toolbar control. Nearly every generator below
        // branches on it, so changing it switches markup, variables, event code and security
        // handling together.
        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue("Default")]
        [BaseDesignerNodeVisibleResolver("")]
        public RenderEnum Render
        {
            get { return GetPropertyValue<RenderEnum>("Render"); }
            set { SetPropertyValue("Render", value); }
        }

        // Names the child of the layout definition that this node fills. The transformation
        // methods and the class-default getters look that child up by comparing its InternalName
        // with this value.
        [NodePropertyDefinition]
        [DefaultValue("")]
        [ReadOnly(true)]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }
        

        // Render is the only property here with the visible resolver attribute. Any other name
        // reaching this method throws, so a new property given that attribute needs its own case.
        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Render":
                    WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
                    // Render is offered only when the root web form's generator differs from the
                    // enum's default value.
                    return webFormNode.WebFormGenerator != default(WebFormGenerators_Enum);
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            }
        }
        #endregion

        #region Virtual Methods
        // Contributes code only for the BeforeContent event and only in gxui mode; every other
        // combination returns an empty string.
        string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            StringBuilder eventcode = new StringBuilder();
            switch (event_type)
            {
                case Event_Type.BeforeContent:
                    if (Render == RenderEnum.gxui)
                    {
                        // Calls the subroutine produced by GenerateLoadOptionsCode, so the toolbar
                        // data variable is filled before the form content is shown.
                        eventcode.AppendFormat("\r\nDo {0}", GetEventNameFromId("LoadOptions"));
                    }
                    break;
            }
            return eventcode.ToString();
        }

        // Yields nothing in Default mode. In gxui mode it declares the toolbar collection and two
        // item variables, one reused per toolbar button and one per combo menu, under the ids used
        // by the load code.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
        {
            if (Render == RenderEnum.gxui)
            {
                var webPanelPart = varParts.KBObject as WebPanel;
                Variable newvar = new Variable(webPanelPart.Variables);
                DataType.ParseInto(webPanelPart.Model, "gxuiToolbar", newvar);
                yield return new FormVariable(newvar, "ToolbarOptions");

                newvar = new Variable(webPanelPart.Variables);
                DataType.ParseInto(webPanelPart.Model, "gxuiToolbarItem", newvar);
                yield return new FormVariable(newvar, "ToolbarOption");

                newvar = new Variable(webPanelPart.Variables);
                DataType.ParseInto(webPanelPart.Model, "gxuiToolbarItem", newvar);
                yield return new FormVariable(newvar, "MenuOption");
            }
        }
        #endregion

        #region Methods

        // Returns an empty string when there are no children. Otherwise it returns one full-width
        // responsive table with a single row: the left-region cell first, then the right-region
        // cell.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            if (Children.Count() > 0)
            {
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ActionsContainerResponsiveTable"), "LanviRaTable_FullWidth"));
                sb.Append(WebLayoutHelper.BeginTableRow());

                // The left region is added before the right, so the left actions always come first
                // in the row.
                AddActionsByRegion("ActionsContainerTableLeft", ref sb, webFormPart, Region_Enum.Left);

                AddActionsByRegion("ActionsContainerTableRight", ref sb, webFormPart, Region_Enum.Right);

                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());
            }

            return sb.ToString();
        }

        // Adds nothing when no child belongs to the region, so an empty side leaves no cell at
        // all. Otherwise it adds one cell holding a nested table, with each action in its own cell
        // of that table's single row.
        private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
        {
            var actions = Children.Where(action => ((action as IWebFormAction).Region == region));
            // Only Right gets the right-container class; any other region gets the left-container
            // class.
            string tableclass = (region == Region_Enum.Right) ? "SELDAZOTableActionsRightContainer" : "LanviRaTableActionsLeftContainer";

            if (actions.Count() > 0)
            {
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(tableConstant), tableclass ));
                sb.Append(WebLayoutHelper.BeginTableRow());

                // create actions and add them to the requested position
                foreach (IWebFormAction action in actions)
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

        // Returns null rather than an empty string when no action matches, so the caller can tell
        // that no table was built.
        public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName,string actionTableClass, string cellClass, Jalnora.SELDAZO.Common.LayoutObject layoutObject)
        {
            var actions = Children
                .Where(action => (((IWebFormAction)action).Position == position));

            // For the left grid-associated position, actions whose Position is not among the
            // layout's available regions are appended too. Actions with an unknown position
            // therefore end up on the left side instead of being dropped.
            if (position == "Grid-Associated (Left)")
            {
                actions = actions.Concat(Children.Where(action=> (!layoutObject.AvailableActionsRegions.Contains(((IWebFormAction)action).Position))));
            }
            if (actions.Any())
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(WebLayoutHelper.BeginTable(controlName, actionTableClass));
                sb.Append(WebLayoutHelper.BeginTableRow());

                // create actions and add them to the requested position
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

        // Default mode builds a plain full-width table row whose left cell holds the Left-region
        // actions and whose right-aligned cell holds the Right-region actions. Both cells are
        // written even when empty. Any other Render value besides gxui yields an empty string.
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            if (Render == RenderEnum.gxui)
            {
                // The toolbar is self-closing because its buttons come from the data variable at
                // runtime rather than from child markup.
                sb.AppendFormat("<gxgxui.Toolbar {0} />", getGxUIToolbarPropertiesString());
            }
            else if (Render == RenderEnum.Default)
            {
                sb.Append(WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));
                
                sb.Append("<TR>");
                sb.Append("<TD>"); //Start Cell LEFT ACTIONS

                foreach (IWebFormAction action in Children)
                {
                    if (action.Region == Region_Enum.Left)
                    {
                        sb.Append(action.GetWebForm(webFormPart));
                    }
                }
                sb.Append("</TD>");
                sb.Append("<TD align=\"right\">");//Start Cell RIGHT ACTIONS

                foreach (IWebFormAction action in Children)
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
            return sb.ToString();
        }

        // Binds the toolbar control to the ToolbarOptions variable. That variable is filled by the
        // LoadOptions code, and the control name is the one ExecuteAction tests ButtonPressedId
        // on.
        private string getGxUIToolbarPropertiesString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(string.Format("ControlName=\"{0}\" ", GetControlNameFromId("ActionsToolbar")));
            sb.AppendFormat("Data=\"&amp;{0}\" ", GetVariableNameFromId("ToolbarOptions"));
            sb.Append("Width=\"100%\" ");
            return sb.ToString();
        }

        // Runs only when there is at least one ActionNode child. It parses the abstract form and
        // takes the root element's inner XML, which is the contents of the responsive table. Each
        // placeholder matched by the slot's XPath then receives those contents and the
        // responsive-table control name as its id, so the placeholder stands in for the outer
        // table.
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (GetChildrenByType<ActionNode>().Any())
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(GetAbstractWebForm(base.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
                String s = doc.DocumentElement.InnerXml;
                // The slot is found by matching LayoutSlotName against the InternalName of the
                // layout node's direct children.
                LayoutDefinitionActionsNode actionNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
                // Inside of the "xml" there is a placeholder, add the Actions node to it
                foreach (XmlNode applyNode in xml.SelectNodes(actionNode.AttributesTableXpathSearchExpression))
                {
                    WebLayoutHelper.SetProperty(applyNode, "id", GetControlNameFromId("ActionsContainerResponsiveTable"));
                    applyNode.InnerXml = s;
                }
            }
        }

        // Works like ApplyTransformation, but uses GetWebForm output and the slot's HTML XPath
        // expression. It sets controlName rather than id on each placeholder.
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (GetChildrenByType<ActionNode>().Any())
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(GetWebForm(base.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
                String s = doc.DocumentElement.InnerXml;
                LayoutDefinitionActionsNode actionNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
                // Inside of the "xml" there is a placeholder, add the Actions node to it
                foreach (XmlNode node in htmlForm.SelectNodes(actionNode.AttributesTableHTMLXpathSearchExpression))
                {
                    WebLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("ActionsContainerResponsiveTable"));
                    node.InnerXml = s;
                }
            }
        }

        // Records that the slot's AttributesTable control is renamed to this node's
        // responsive-table control, matching the substitution made by ApplyTransformation.
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionActionsNode actionNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
            controlNameMap[actionNode.GetControlNameFromId("AttributesTable")] = GetControlNameFromId("ActionsContainerResponsiveTable");
        }

        // Appends one toolbar item to the load code. When the action produces security load code,
        // that code goes into securityChecksb and the item is wrapped in an If on the ActivityList
        // entry at nextSecurityActivityIndexBefore. The out index is then one higher; without
        // security code the index comes back unchanged.
        private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, string tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
        {
            string loadsdtCode = ac.GenerateSecuritySDTLoadCode("");
            // A null result from GenerateSecuritySDTLoadCode means the action has no security
            // check, so no ActivityList slot is consumed.
            bool hasSecCode = (loadsdtCode != null);
            nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;
            if (hasSecCode)
            {
                securityChecksb.AppendFormat("//Check action security before loading\n");
                securityChecksb.AppendFormat("{0}\n", loadsdtCode);
                sbLoadUserControlSDT.AppendFormat("If &{0}.Item({1}).IsAuthorized\n", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore);

                nextSecurityActivityIndexAfter = nextSecurityActivityIndexAfter + 1;
                // Indents the item lines one tab deeper so they sit inside the generated If block.
                tabs = tabs + "\t";
            }

            sbLoadUserControlSDT.AppendFormat("{1}&{0} = new()\n", GetVariableNameFromId("ToolbarOption"), tabs);
            // The item Id is the action's InternalName, which is the same value the ExecuteAction
            // case block compares ButtonPressedId with.
            sbLoadUserControlSDT.AppendFormat("{2}&{0}.Id = !\"{1}\"\n", GetVariableNameFromId("ToolbarOption"), ac.InternalName, tabs);
            sbLoadUserControlSDT.AppendFormat("{2}&{0}.Text = \"{1}\"\n", GetVariableNameFromId("ToolbarOption"), ac.Caption, tabs);
            sbLoadUserControlSDT.AppendFormat("{1}&{0}.Type = gxuiToolbarItemTypes.Button\n", GetVariableNameFromId("ToolbarOption"), tabs);
            if (ac.Type == ActionTypeEnum.Image)
            {
               sbLoadUserControlSDT.AppendFormat("{2}&{0}.Icon = {1}.Link()\n", GetVariableNameFromId("ToolbarOption"), ac.Image.GetName(FormDesignerPart.Model), tabs);
            }
            
            // Top-level actions become toolbar buttons. Actions inside a combo go into the current
            // MenuOption's Items instead.
            if (addToMainMenu)
            {
                sbLoadUserControlSDT.AppendFormat("{2}&{1}.Buttons.Add(&{0})\n", GetVariableNameFromId("ToolbarOption"), GetVariableNameFromId("ToolbarOptions"), tabs);
            }
            else
            {
                sbLoadUserControlSDT.AppendFormat("{2}&{1}.Items.Add(&{0})\n", GetVariableNameFromId("ToolbarOption"), GetVariableNameFromId("MenuOption"), tabs);
            }

            if (hasSecCode)
            {
                // Closes the If opened above only when one was opened, keeping the generated
                // blocks balanced.
                sbLoadUserControlSDT.AppendFormat("EndIf\n");
            }
        }

        // In gxui mode, builds one Case per Action element found anywhere below this node,
        // including actions nested inside combos. Each Case matches the toolbar's ButtonPressedId
        // against the action's InternalName and runs that action's method content. Default mode
        // returns null.
        [BaseDesignerNodeMethodImplementer("ExecuteAction")]
        public string GenerateExecuteActionCode()
        {
            StringBuilder sbmethodContent = new StringBuilder();
            if (Render == RenderEnum.gxui)
            {
                sbmethodContent.AppendFormat("Do Case\n");
                foreach (ActionNode node in SelectElements(".//Action"))
                {
                    sbmethodContent.AppendFormat("Case {0}.ButtonPressedId = \"{1}\"\n", GetControlNameFromId("ActionsToolbar"), node.InternalName);
                    sbmethodContent.Append(node.GenerateMainMethodContentForAction());
                    sbmethodContent.AppendLine();
                }
                sbmethodContent.AppendFormat("Endcase\n");
                return sbmethodContent.ToString();
            }
            return null;
        }

        // Builds the body of the LoadOptions subroutine. Security load statements are collected
        // first, then the authorization call if needed, then the toolbar-building code, so every
        // ActivityList entry is filled and checked before any If reads it.
        [BaseDesignerNodeMethodImplementer("LoadOptions")]
        public string GenerateLoadOptionsCode()
        {
            switch (Render)
            {
                case RenderEnum.Default:
                    return null;
                case RenderEnum.gxui:
                    StringBuilder sbLoadSDT = new StringBuilder();
                    StringBuilder sbLoadUserControlSDT = new StringBuilder();
                    // Starts a fresh toolbar collection on every load, so items never accumulate
                    // across calls.
                    sbLoadUserControlSDT.AppendFormat("&{0} = new()\n", GetVariableNameFromId("ToolbarOptions"));

                    // ActivityList items are numbered from 1. For example, with secured action A,
                    // unsecured action B and secured action C, A checks Item(1), B has no check, C
                    // checks Item(2), and the counter ends at 3.
                    int nextSecurityActivityIndexBefore = 1;
                    int nextSecurityActivityIndexAfter;

                    foreach (ActionNode item in base.GetChildrenByType<ActionNode>())
                    {
                        // Direct ActionNode children are all processed before any combo, so
                        // toolbar buttons precede menus and take the lowest ActivityList indexes.
                        addActionToLoadEvent(item, sbLoadSDT, sbLoadUserControlSDT, "", nextSecurityActivityIndexBefore, true, out nextSecurityActivityIndexAfter);
                        nextSecurityActivityIndexBefore = nextSecurityActivityIndexAfter;
                    }

                    // Each combo becomes a Menu-type item. Its nested actions are added as menu
                    // entries and continue the same ActivityList numbering.
                    foreach (ComboNode comboOption in base.GetChildrenByType<ComboNode>())
                    {
                        sbLoadUserControlSDT.AppendFormat("&{0} = new()\n", GetVariableNameFromId("MenuOption"));
                        sbLoadUserControlSDT.AppendFormat("&{0}.Id = !\"{1}\"\n", GetVariableNameFromId("MenuOption"), comboOption.InternalName);
                        sbLoadUserControlSDT.AppendFormat("&{0}.Text = \"{1}\"\n", GetVariableNameFromId("MenuOption"), comboOption.Caption);
                        sbLoadUserControlSDT.AppendFormat("&{0}.Type = gxuiToolbarItemTypes.Menu\n", GetVariableNameFromId("MenuOption"));

                        foreach (ActionNode item in comboOption.GetChildrenByType<ActionNode>())
                        {
                            // Passing the same variable as input and out parameter carries the
                            // index straight on to the next nested action.
                            addActionToLoadEvent(item, sbLoadSDT, sbLoadUserControlSDT, "", nextSecurityActivityIndexBefore, false, out nextSecurityActivityIndexBefore);
                        }

                        //If at least one item added
                        sbLoadUserControlSDT.AppendFormat("If &{0}.Items.Count>0\n", GetVariableNameFromId("MenuOption"));
                        // The menu is added to the toolbar only when at least one of its entries
                        // survived the authorization checks, so a combo whose entries are all
                        // unauthorized does not appear.
                        sbLoadUserControlSDT.AppendFormat("&{1}.Buttons.Add(&{0})\n", GetVariableNameFromId("MenuOption"), GetVariableNameFromId("ToolbarOptions"));
                        sbLoadUserControlSDT.AppendFormat("EndIf\n");
                    }

                    // A counter above 1 means at least one action consumed an ActivityList slot,
                    // so the authorization call is emitted only when there is something to check.
                    if (nextSecurityActivityIndexBefore > 1)
                    {
                        sbLoadSDT.AppendFormat("SELDAZOIsAuthorizedActivityList.Call(&{0})\n", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"));
                    }

                    // The toolbar code is appended after all security statements and the
                    // authorization call.
                    sbLoadSDT.AppendLine(sbLoadUserControlSDT.ToString());

                    return sbLoadSDT.ToString();
            }
            return null;
        }

        // Supplies no parameters for the generated methods.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // Parameters a user adds to the generated methods are not kept.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        #endregion

        #region IWebFormGenerator Members
        // True in any non-Default render, or when the node sits directly under a grid node even in
        // Default mode.
        public bool HandlesActionInitialization
        {
            get
            {
                return (Render != RenderEnum.Default) ||
                    (this.Parent is BaseGridNode) ;
            }
        }
        // Only the toolbar mode dispatches action invocation itself, through the ExecuteAction
        // code.
        public bool HandlesActionInvocation { get { return Render != RenderEnum.Default; } }
        #endregion

        #region IMethodsGenerator Members
        // In gxui mode this path contributes no code and returns afterIndex equal to beforeIndex,
        // so the caller's ActivityList numbering is not advanced here. Any other mode falls back
        // to the base implementation.
        public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            if (Render == RenderEnum.gxui)
            {
                loadSDT = string.Empty;
                checkPermission = string.Empty;
                afterIndex = beforeIndex; //El SDT es generado en forma automática en el metodo LoadOptions().
                return false;
            }
            return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
        }
        #endregion

        // In toolbar mode, images and tooltips are rendered whatever the individual actions are
        // set to.
        public bool AlwaysRendersImages
        {
            get { return Render == RenderEnum.gxui; }
        }

        public bool AlwaysRendersTooltips
        {
            get { return Render == RenderEnum.gxui; }
        }

        #region IDynamicLayoutContentNode Members

        // Returns null unless the parent is a LayoutContentNode, LayoutSlotName is set and a
        // LayoutDefinitionActionsNode with that InternalName exists among the layout's UI
        // elements. The three sibling getters below repeat this same lookup and read a different
        // default from the slot.
        internal ClassType GetLayoutDefinedButtonClassValue()
        {
            if (this.Parent is LayoutContentNode && !string.IsNullOrEmpty(LayoutSlotName))
            {
                LayoutDefinitionActionsNode actionsNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children
                    .FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;

                if (actionsNode != null)
                {
                    return actionsNode.DefaultButtonClass;
                }
            }
            return null;
        }

        internal ClassType GetLayoutDefinedImageClassValue()
        {
            if (this.Parent is LayoutContentNode && !string.IsNullOrEmpty(LayoutSlotName))
            {
                LayoutDefinitionActionsNode actionsNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children
                    .FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;

                if (actionsNode != null)
                {
                    return actionsNode.DefaultImageClass;
                }
            }
            return null;
        }

        internal ClassType GetLayoutDefinedTextClassValue()
        {
            if (this.Parent is LayoutContentNode && !string.IsNullOrEmpty(LayoutSlotName))
            {
                LayoutDefinitionActionsNode actionsNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children
                    .FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;

                if (actionsNode != null)
                {
                    return actionsNode.DefaultTextClass;
                }
            }
            return null;
        }

        // The result is either null or a boxed ActionTypeEnum, so callers must cast it back and
        // handle null.
        internal object GetDefaultActionType()
        {
            if (this.Parent is LayoutContentNode && !string.IsNullOrEmpty(LayoutSlotName))
            {
                LayoutDefinitionActionsNode actionsNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children
                    .FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;

                if (actionsNode != null)
                {
                    return (ActionTypeEnum?)actionsNode.DefaultType;
                }
            }
            return null;
        }


        #endregion

        #region HelpTopicProvider Members

        // Returns a constant id that does not depend on Render or on the children.
        public override int GetHelpPageId()
        {
            return 19921;
        }

        #endregion
    }
}

/*
 * Builds the designer node for a group of actions, which renders them either as a gxui toolbar
 * user control or as a plain table split into left and right regions, depending on Render. In gxui
 * mode it declares three toolbar variables, makes the Load event call the LoadOptions subroutine,
 * generates LoadOptions code that fills the toolbar with buttons and menus behind optional
 * security checks, and generates the ExecuteAction event that dispatches on the pressed button id.
 * The abstract form output is a responsive table; the layout transformation methods look up the
 * layout slot named by LayoutSlotName and copy that output into the matching XML nodes.
 */
using Jalnora.Common.Framework;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using LanviRa.Resources;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Editors.GridEditor.Nodes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Genexus.Common.Objects.Actions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [VariableDef("ToolbarOption", VariableVisibilityType_Enum.Local, "{InternalName}_ToolbarOption")]
    [VariableDef("MenuOption", VariableVisibilityType_Enum.Local, "{InternalName}_ToolbarMenu")]
    [VariableDef("ToolbarOptions", VariableVisibilityType_Enum.Local, "{InternalName}_ToolbarOptions")]
    [ControlDef("ActionsToolbar", ControlType_Enum.Html, ControlVisibilityType_Enum.None, "{InternalName}_Toolbar", Transformable = false)]
    [ControlDef("ActionsContainerTableRight", ControlType_Enum.Html, ControlVisibilityType_Enum.None, "ActionsContainerTableRight_{InternalName}", Transformable = true)]
    [ControlDef("ActionsContainerTableLeft", ControlType_Enum.Html, ControlVisibilityType_Enum.None, "ActionsContainerTableLeft_{InternalName}", Transformable = true)]
    [ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.Html, ControlVisibilityType_Enum.None, "ResponsiveTable_ContainerNode_{InternalName}", Transformable = true)]
    [MethodDef("ExecuteAction", MethodType_Enum.Event, MethodVisibilityType_Enum.None, "{InternalName}_Toolbar.ButtonPressed", Transformable = true)]
    [MethodDef("LoadOptions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.None, "'E_LoadOptions({InternalName})'", Transformable = true)]
    public partial class ActionsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IInitialize, INodeIsVisibleProperty, IDynamicLayoutContentNode
    {
        // Chooses the output mode. gxui produces the toolbar control plus generated load and
        // dispatch code, while Default produces a plain table and leaves action invocation to the
        // child actions, as HandlesActionInvocation shows.
        [DefaultValue("Default")]
        [Category("Appearance")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        public RenderEnum Render
        {
            get { return GetPropertyValue<RenderEnum>("Render"); }
            set { SetPropertyValue("Render", value); }
        }

        // Matched against the InternalName of a LayoutDefinitionActionsNode in the layout
        // definition to find this node's slot. When it is empty, the GetLayoutDefined methods
        // below return null.
        [ReadOnly(true)]
        [DefaultValue("")]
        [NodePropertyDefinition]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        #region INodeIsVisibleProperty

        // Only "Render" has a resolver here, and it is hidden when the root form is generated as a
        // Transaction. Any other property name throws, so a new property that uses
        // BaseDesignerNodeVisibleResolver needs its own branch.
        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "Render")
            {
                return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Transaction;
            }
            throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        #endregion

        // Contributes to event initialization only for the Load event under gxui, by emitting a Do
        // call to the LoadOptions subroutine so the toolbar variable is filled. Every other event
        // or render mode yields an empty string.
        string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            StringBuilder sb = new StringBuilder();
            switch (event_type)
            {
                case Event_Type.Load:
                    if (this.Render == RenderEnum.gxui)
                        sb.AppendFormat("\r\nDo {0}", GetEventNameFromId("LoadOptions"));
                    break;
            }
            return sb.ToString();
        }

        #region IVariablesGenerator
        // Iterator method, so the variables are created only when the result is enumerated, and
        // nothing is yielded unless Render is gxui. The ids passed to FormVariable are the ones
        // that GetVariableNameFromId resolves in the generated code: a gxuiToolbar collection plus
        // two gxuiToolbarItem values, one for buttons and one for menus.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
        {
            if (this.Render == RenderEnum.gxui)
            {
                WebPanel webPanel = varParts.KBObject as WebPanel;
                Variable v;

                v = new Variable(webPanel.Variables);
                DataType.ParseInto(webPanel.Model, "gxuiToolbar", v);
                yield return new FormVariable(v, "ToolbarOptions");

                v = new Variable(webPanel.Variables);
                DataType.ParseInto(webPanel.Model, "gxuiToolbarItem", v);
                yield return new FormVariable(v, "ToolbarOption");

                v = new Variable(webPanel.Variables);
                DataType.ParseInto(webPanel.Model, "gxuiToolbarItem", v);
                yield return new FormVariable(v, "MenuOption");
            }
        }

        #endregion

        #region IAbstractWebFormGenerator

        // Produces a single responsive table with one row: a cell holding the left-region actions,
        // then a cell holding the right-region actions. Returns an empty string when there are no
        // children. ApplyTransformation parses this output as XML, so it must keep a single root
        // element.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            if (Children.Count() > 0)
            {
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ActionsContainerResponsiveTable"), "LanviRaTable_FullWidth"));
                sb.Append(WebLayoutHelper.BeginTableRow());

                this.AddActionsByRegion("ActionsContainerTableLeft", ref sb, webFormPart, Region_Enum.Left);
                this.AddActionsByRegion("ActionsContainerTableRight", ref sb, webFormPart, Region_Enum.Right);

                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());
            }

            return sb.ToString();
        }

        // Each child is read through IWebFormAction, so every child must implement it. Child order
        // is kept, each action gets its own cell inside a nested table, and the outer cell is
        // omitted entirely when no action belongs to the region.
        private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
        {
            var actions = from action in this.Children
                          where (action as IWebFormAction).Region == region
                          select action;

            // Any region other than Right gets the left container class; the callers only pass
            // Left or Right.
            string tableClass = region == Region_Enum.Right ? "SELDAZOTableActionsRightContainer" : "LanviRaTableActionsLeftContainer";

            if (actions.Count() > 0)
            {
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(tableConstant), tableClass));
                sb.Append(WebLayoutHelper.BeginTableRow());

                foreach (IWebFormAction action in actions)
                {
                    sb.Append(WebLayoutHelper.BeginTableCell(null, "LanviRaTableCell_ActionContainer"));
                    sb.Append(((IAbstractWebFormGenerator)action).GetAbstractWebForm(webFormPart));
                    sb.Append(WebLayoutHelper.EndTableCell());
                }

                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());
                sb.Append(WebLayoutHelper.EndTableCell());
            }
        }

        #endregion

        // Selects the children whose Position equals the requested position. For the left
        // grid-associated position it also appends the children whose Position is not among the
        // layout's AvailableActionsRegions. For example, an action with Position "Top" and regions
        // {"Grid-Associated (Left)", "Grid-Associated (Right)"} lands in the left table. Returns
        // null rather than an empty string when no action qualifies.
        public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject)
        {
            IEnumerable<BaseDesignerNode> actions;
            actions = this.Children.Where(action => ((IWebFormAction)action).Position == position);
            if (position == "Grid-Associated (Left)")
            {
                actions = actions.Concat(from action in this.Children
                                         where layoutObject.AvailableActionsRegions.Contains((string)((IWebFormAction)action).Position) == false
                                         select action);
            }
            StringBuilder sb = new StringBuilder();
            if (actions.Any())
            {
                sb.Append(WebLayoutHelper.BeginTable(controlName, actionTableClass));
                sb.Append(WebLayoutHelper.BeginTableRow());

                foreach (IWebFormAction action in actions)
                {
                    sb.Append(WebLayoutHelper.BeginTableCell(null, cellClass));
                    sb.Append(((IAbstractWebFormGenerator)action).GetAbstractWebForm(webFormPart));
                    sb.Append(WebLayoutHelper.EndTableCell());
                }

                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());

                return sb.ToString();
            }
            return null;
        }

        #region IWebFormGenerator

        // Under gxui it emits one self-closing toolbar element whose content is filled at runtime
        // from the ToolbarOptions variable. Under Default it emits a two-cell table: the left cell
        // holds the Left-region actions and the right-aligned cell holds the Right-region actions,
        // each cell built in its own pass so child order is kept. Any other Render value yields an
        // empty string.
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            switch (this.Render)
            {
                case RenderEnum.gxui:
                    sb.Append(String.Format("<gxgxui.Toolbar {0} />", getGxUIToolbarPropertiesString()));
                    break;
                case RenderEnum.Default:
                    sb.Append(WebForm.BeginTable(String.Empty, "Table_Basic_Widht100Percent"));
                    sb.Append("<TR>");
                    sb.Append("<TD>");
                    foreach (IWebFormAction action in this.Children)
                    {
                        if (action.Region == Region_Enum.Left)
                        {
                            sb.Append(((IWebFormGenerator)action).GetWebForm(webFormPart));
                        }
                    }
                    sb.Append("</TD>");
                    sb.Append("<TD align=\"right\">");
                    
                    foreach (IWebFormAction action in this.Children)
                    {
                        if (action.Region == Region_Enum.Right)
                        {
                            sb.Append(((IWebFormGenerator)action).GetWebForm(webFormPart));
                        }
                    }

                    sb.Append("</TD>");
                    sb.Append("</TR>");
                    sb.Append(WebForm.EndTable());
                    break;
            }

            return sb.ToString();
        }

        // Each attribute ends with a space so that the fragments concatenate into a valid
        // attribute list inside the tag built by GetWebForm.
        private string getGxUIToolbarPropertiesString()
        {
            StringBuilder gxUIToolbarProperty = new StringBuilder();

            gxUIToolbarProperty.Append(String.Format("ControlName=\"{0}\" ", GetControlNameFromId("ActionsToolbar")));
            // The toolbar is bound to the ToolbarOptions variable that LoadOptions fills. &amp; is
            // the escaped ampersand, so the attribute value begins with & followed by the variable
            // name.
            gxUIToolbarProperty.AppendFormat("Data=\"&amp;{0}\" ", GetVariableNameFromId("ToolbarOptions"));
            gxUIToolbarProperty.Append("Width=\"100%\" ");

            return gxUIToolbarProperty.ToString();
        }

        #endregion

        #region IDynamicLayoutContentNode

        // Runs only when at least one ActionNode child exists; combo children alone do not trigger
        // it. The generated abstract form is parsed, and only its inner XML, without the outer
        // responsive table element, is copied into every node matched by the slot's XPath. That
        // node's id is then set to this node's responsive table name, so the layout's own element
        // stands in for the generated outer table.
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            LayoutDefinitionActionsNode actionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

            if (this.GetChildrenByType<ActionNode>().Any())
            {
                string innerXml;
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(this.GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
                innerXml = doc.DocumentElement.InnerXml;

                foreach (XmlNode node in xml.SelectNodes(actionsNode.AttributesTableXpathSearchExpression))
                {
                    WebLayoutHelper.SetProperty(node, "id", GetControlNameFromId("ActionsContainerResponsiveTable"));
                    node.InnerXml = innerXml;
                }
            }
        }

        // Mirrors ApplyTransformation for the HTML form. It uses GetWebForm output and the slot's
        // HTML XPath, and sets controlName instead of id.
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            LayoutDefinitionActionsNode actionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

            if (this.GetChildrenByType<ActionNode>().Any())
            {
                string innerXml;
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
                innerXml = doc.DocumentElement.InnerXml;

                foreach (XmlNode node in htmlForm.SelectNodes(actionsNode.AttributesTableHTMLXpathSearchExpression))
                {
                    WebLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("ActionsContainerResponsiveTable"));
                    node.InnerXml = innerXml;
                }
            }
        }

        // Maps the layout slot's AttributesTable control name to the same responsive table name
        // that ApplyTransformation assigns, so references to the layout's table are renamed
        // consistently. Indexer assignment overwrites any existing entry, and the variable maps
        // are left untouched.
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionActionsNode actionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
            controlNameMap[actionsNode.GetControlNameFromId("AttributesTable")] = this.GetControlNameFromId("ActionsContainerResponsiveTable");
        }

        #endregion

        #region Generate

        // Emits the toolbar item code for one action into sbLoadUserControlSDT. When the action
        // returns security code (not null), that code goes into securityChecksb, the item is
        // wrapped in an If on the ActivityList entry at the given index, and the index advances by
        // one. Example: with a before index of 3, a secured action tests Item(3) and outputs 4,
        // while an unsecured action outputs 3.
        private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, string tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
        {
            string actionSecurityCheck = ac.GenerateSecuritySDTLoadCode("");
            bool actionHasActivity = actionSecurityCheck != null;

            nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;
            if (actionHasActivity)
            {
                securityChecksb.AppendFormat("{0}\n", "//Check action security before loading");
                securityChecksb.AppendFormat("{0}\n", actionSecurityCheck);

                sbLoadUserControlSDT.AppendFormat("If &{0}.Item({1}).IsAuthorized\n", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore);
                nextSecurityActivityIndexAfter++;
                // Only the lines inside the If are indented; the EndIf below is written without
                // tabs.
                tabs = tabs + "\t";
            }

            sbLoadUserControlSDT.AppendFormat("{1}&{0} = new()\n", GetVariableNameFromId("ToolbarOption"), tabs);
            sbLoadUserControlSDT.AppendFormat("{2}&{0}.Id = !\"{1}\"\n", GetVariableNameFromId("ToolbarOption"), ac.InternalName, tabs);
            sbLoadUserControlSDT.AppendFormat("{2}&{0}.Text = \"{1}\"\n", GetVariableNameFromId("ToolbarOption"), ac.Caption, tabs);
            sbLoadUserControlSDT.AppendFormat("{1}&{0}.Type = gxuiToolbarItemTypes.Button\n", GetVariableNameFromId("ToolbarOption"), tabs);

            if (ac.Type == ActionTypeEnum.Image)
            {
                // Only image-type actions get an icon, taken from the Link() of the action's
                // image.
                sbLoadUserControlSDT.AppendFormat("{2}&{0}.Icon = {1}.Link()\n", GetVariableNameFromId("ToolbarOption"), ac.Image.GetName(this.FormDesignerPart.Model), tabs);
            }

            // Top-level actions are added to the toolbar's Buttons, while actions inside a combo
            // are added to the current menu item's Items.
            if (addToMainMenu)
            {
                sbLoadUserControlSDT.AppendFormat("{2}&{1}.Buttons.Add(&{0})\n", GetVariableNameFromId("ToolbarOption"), GetVariableNameFromId("ToolbarOptions"), tabs);
            }
            else
            {
                sbLoadUserControlSDT.AppendFormat("{2}&{1}.Items.Add(&{0})\n", GetVariableNameFromId("ToolbarOption"), GetVariableNameFromId("MenuOption"), tabs);
            }

            if (actionHasActivity)
            {
                sbLoadUserControlSDT.AppendFormat("{0}\n", "EndIf");
            }
        }

        // Implements the toolbar ButtonPressed event. The ".//Action" selection finds actions at
        // any depth, including those inside combos, and each one becomes a Case that compares
        // ButtonPressedId with the InternalName assigned as the item Id in LoadOptions. Returns
        // null when Render is not gxui.
        [BaseDesignerNodeMethodImplementer("ExecuteAction")]
        public string GenerateExecuteActionCode()
        {
            StringBuilder sb;
            if (this.Render == RenderEnum.gxui)
            {
                sb = new StringBuilder();
                sb.Append("Do Case\n");
                foreach (ActionNode sa in this.SelectElements(".//Action"))
                {
                    sb.AppendFormat("Case {0}.ButtonPressedId = \"{1}\"\n", GetControlNameFromId("ActionsToolbar"), sa.InternalName);
                    sb.Append(sa.GenerateMainMethodContentForAction());
                    sb.AppendLine();
                }
                sb.Append("Endcase\n");
                return sb.ToString();
            }
            return null;

        }

        // Collects the per-action security checks in sb and the options code in newOptionsSb, then
        // joins them in this order: checks, the ActivityList authorization call, and the options
        // code. This places the call after every check is loaded and before any IsAuthorized test.
        // Returns null under Default.
        [BaseDesignerNodeMethodImplementer("LoadOptions")]
        public string GenerateLoadOptionsCode()
        {
            StringBuilder sb, newOptionsSb;
            int nextSecurityActivityIndexBefore, nextSecurityActivityIndexAfter;
            IEnumerator<ActionNode> actionsEnumerator;

            if (Render != RenderEnum.Default)
            {
                sb = new StringBuilder();
                newOptionsSb = new StringBuilder();
                newOptionsSb.AppendFormat("&{0} = new()\n", GetVariableNameFromId("ToolbarOptions"));

                // A single counter is shared by direct actions and combo actions, so each secured
                // action gets its own consecutive ActivityList slot starting at 1. Example: a
                // secured action A, an unsecured B and a secured C inside a combo use slots 1 and
                // 2, and the counter ends at 3.
                nextSecurityActivityIndexBefore = 1;

                actionsEnumerator = GetChildrenByType<ActionNode>().GetEnumerator();
                while (actionsEnumerator.MoveNext())
                {
                    ActionNode ac = actionsEnumerator.Current;
                    addActionToLoadEvent(ac, sb, newOptionsSb, "", nextSecurityActivityIndexBefore, true, out nextSecurityActivityIndexAfter);
                    nextSecurityActivityIndexBefore = nextSecurityActivityIndexAfter;
                }


                // Each combo becomes a menu item that is rebuilt with new() per combo and added to
                // the toolbar only when at least one of its actions was added to Items at runtime.
                foreach (ComboNode combo in this.GetChildrenByType<ComboNode>())
                {
                    newOptionsSb.AppendFormat("&{0} = new()\n", GetVariableNameFromId("MenuOption"));
                    newOptionsSb.AppendFormat("&{0}.Id = !\"{1}\"\n", GetVariableNameFromId("MenuOption"), combo.InternalName);
                    newOptionsSb.AppendFormat("&{0}.Text = \"{1}\"\n", GetVariableNameFromId("MenuOption"), combo.Caption);
                    newOptionsSb.AppendFormat("&{0}.Type = gxuiToolbarItemTypes.Menu\n", GetVariableNameFromId("MenuOption"));

                    foreach (ActionNode ac in combo.GetChildrenByType<ActionNode>())
                    {
                        int muSecId = nextSecurityActivityIndexBefore;
                        addActionToLoadEvent(ac, sb, newOptionsSb, "", muSecId, false, out nextSecurityActivityIndexAfter);
                        nextSecurityActivityIndexBefore = nextSecurityActivityIndexAfter;
                    }

                    newOptionsSb.AppendFormat("If &{0}.Items.Count>0\n", GetVariableNameFromId("MenuOption"));
                    newOptionsSb.AppendFormat("&{1}.Buttons.Add(&{0})\n", GetVariableNameFromId("MenuOption"), GetVariableNameFromId("ToolbarOptions"));
                    newOptionsSb.Append("EndIf\n");
                }

                // A value above 1 means that at least one action produced security code, so the
                // authorization call is needed.
                if (nextSecurityActivityIndexBefore > 1)
                {
                    sb.AppendFormat("SELDAZOIsAuthorizedActivityList.Call(&{0})\n", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"));
                }

                sb.AppendLine(newOptionsSb.ToString());

                return sb.ToString();
            }
            return null;
        }

        // Neither generated method takes parameters, and user-written parameters are not kept.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        #endregion

        #region IWebFormAction Members

        // Initialization is handled here for any non-Default render, or when the parent is a grid
        // even under Default. Invocation is handled only for non-Default renders.
        public bool HandlesActionInitialization
        {
            get { return this.Render != RenderEnum.Default || this.Parent is BaseGridNode; }
        }

        public bool HandlesActionInvocation
        {
            get { return this.Render != RenderEnum.Default; }
        }

        public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            // Under gxui this node emits no security code of its own and returns the index
            // unchanged, because LoadOptions generates the per-action checks with their own
            // ActivityList slots.
            if (this.Render != RenderEnum.gxui)
            {
                return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
            }
            else
            {
                loadSDT = string.Empty;
                checkPermission = string.Empty;
                afterIndex = beforeIndex;

                return false;
            }
        }

        #endregion

        #region IGXUINode Members

        // Under gxui the toolbar always shows images and tooltips.
        public bool AlwaysRendersImages
        {
            get { return this.Render == RenderEnum.gxui; }
        }

        public bool AlwaysRendersTooltips
        {
            get { return this.Render == RenderEnum.gxui; }
        }

        // The four GetLayoutDefined and GetDefault methods share the same lookup. Only when
        // LayoutSlotName is set and the parent is a LayoutContentNode do they search the parent's
        // layout definition for the LayoutDefinitionActionsNode whose InternalName equals the slot
        // name. They return null when the slot name is empty, the parent is of another type, or no
        // such node exists.
        internal ClassType GetLayoutDefinedButtonClassValue()
        {
            LayoutDefinitionActionsNode defaultFormatLayoutContainer;
            if (!string.IsNullOrEmpty(this.LayoutSlotName) && this.Parent is LayoutContentNode)
            {
                defaultFormatLayoutContainer = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.
                    FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
                if (defaultFormatLayoutContainer != null)
                {
                    return defaultFormatLayoutContainer.DefaultButtonClass;
                }
            }

            return null;
        }

        // Same slot lookup as the button class method, returning the slot's default image class.
        internal ClassType GetLayoutDefinedImageClassValue()
        {
            LayoutDefinitionActionsNode defaultFormatLayoutContainer;
            if (!string.IsNullOrEmpty(this.LayoutSlotName) && this.Parent is LayoutContentNode)
            {
                defaultFormatLayoutContainer = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.
                    FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
                if (defaultFormatLayoutContainer != null)
                {
                    return defaultFormatLayoutContainer.DefaultImageClass;
                }
            }

            return null;
        }

        // Same slot lookup, returning the slot's default text class.
        internal ClassType GetLayoutDefinedTextClassValue()
        {
            LayoutDefinitionActionsNode defaultFormatLayoutContainer;
            if (!string.IsNullOrEmpty(this.LayoutSlotName) && this.Parent is LayoutContentNode)
            {
                defaultFormatLayoutContainer = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.
                    FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
                if (defaultFormatLayoutContainer != null)
                {
                    return defaultFormatLayoutContainer.DefaultTextClass;
                }
            }

            return null;
        }

        // Same slot lookup, returning the slot's DefaultType as an object, or null.
        internal object GetDefaultActionType()
        {
            LayoutDefinitionActionsNode defaultFormatLayoutContainer;
            if (!string.IsNullOrEmpty(this.LayoutSlotName) && this.Parent is LayoutContentNode)
            {
                defaultFormatLayoutContainer = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.
                    FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
                if (defaultFormatLayoutContainer != null)
                {
                    return defaultFormatLayoutContainer.DefaultType;
                }
            }

            return null;
        }

        #endregion

        // Fixed help page id for this node type.
        public override int GetHelpPageId()
        {
            return 19921;
        }
    }
}

/*
 * Builds the generated output for a node that holds action children. Depending on the Render
 * property, it emits a Default HTML table, a gxui toolbar tag, or an abstract responsive layout
 * that splits actions into a left region and a right region. In gxui mode it also declares three
 * toolbar variables. In that mode it generates a LoadOptions event, which fills the toolbar data
 * with security checks, and an ExecuteAction sub, which dispatches on the pressed button id;
 * Initialize calls LoadOptions during E_LOAD. The layout transformation methods load the generated
 * markup as XML and insert its inner content into the layout slot named by LayoutSlotName. The
 * layout lookup methods read default classes and types from that same slot.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;

using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Extensions;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UI.Controls.Property;
using Jalnora.SELDAZO.ObjectDesigner.UI.Cores;
using Jalnora.SELDAZO.ObjectDesigner.Actions;
using Jalnora.SELDAZO.Common.ControlWrapper;
using Jalnora.SELDAZO.ObjectDesigner.Actions.Dialogs;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Types;
using System.Xml;
using Jalnora.Genexus.Common.Helpers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Class used for actions presentation
    /// </summary>
    [NodeDefinition("Actions", false, @"LanviRa.Resources.Icons, Actions", typeof(Icons), InternalNameVisible = false)]
    [VariableDefAttribute("MenuOption", VariableVisibilityType_Enum.Private, "{InternalName}_ToolbarMenu", true)]
    [VariableDefAttribute("ToolbarOption", VariableVisibilityType_Enum.Private, "{InternalName}_ToolbarOption", true)]
    [VariableDefAttribute("ToolbarOptions", VariableVisibilityType_Enum.Private, "{InternalName}_ToolbarOptions", true)]
    [ControlDefAttribute("ActionsContainerResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "ResponsiveTable_ContainerNode_{InternalName}", true)]
    [ControlDefAttribute("ActionsContainerTableRight", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "ActionsContainerTableRight_{InternalName}", true)]
    [ControlDefAttribute("ActionsContainerTableLeft", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "ActionsContainerTableLeft_{InternalName}", true)]
    [ControlDefAttribute("ActionsToolbar", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "{InternalName}_Toolbar", false)]
    [MethodDefAttribute("LoadOptions", MethodType_Enum.GenericEvent, MethodVisibilityType_Enum.Private, "'E_LoadOptions({InternalName})'", true)]
    [MethodDefAttribute("ExecuteAction", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "{InternalName}_Toolbar.ButtonPressed", true)]
    public partial class ActionsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IInitialize, INodeIsVisibleProperty, IDynamicLayoutContentNode
    {
        // The parent grid is found lazily. It is taken from Parent the first time Parent is a
        // GridNode and then cached, so a later change of Parent has no effect. While nothing is
        // cached and Parent is not a grid, each read checks again and returns null. The setter can
        // replace the cached value.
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
        
        // Lazily re-queries the children of type ActionNode on every read. The result is never
        // null as produced here, but HasActionWithPosition still checks for null.
        public IEnumerable<ActionNode> Actions        // gets all the actions
        {
            get { return this.GetChildrenByType<ActionNode>(); }
        }

        #region Property Render
        [NodePropertyDefinition()]
        [Category("Appearance")]
        [DefaultValue("Default")]
        [BaseDesignerNodeVisibleResolver("")]
        public RenderEnum Render
        {
            get { return GetPropertyValue<RenderEnum>("Render"); }
            set { SetPropertyValue("Render", value); }
        }
        #endregion

        #region Property LayoutSlotName
        [NodePropertyDefinition()]
        [DefaultValue("")]
        [ReadOnly(true)]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }
        #endregion
        
        #region IPropertyIsVisible Members
        // Only the "Render" property has a rule. Any other property name reaches the throw, so
        // callers must ask only about properties that name this resolver. Render is visible
        // whenever the root WebFormNode's generator is anything other than HTML.
        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "Render")
            {
                return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.HTML; // It's only available for HTML5
            }

            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }
        #endregion

        #region IInitialize implementation
        // Contributes code only for E_LOAD, and only when Render is gxui. In that case it emits a
        // single "Do" of the event name mapped from the LoadOptions method id. Every other event
        // or render mode returns an empty string.
        string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            StringBuilder sb = new StringBuilder();

            switch (event_type)
            {
                case Event_Type.E_LOAD:
                    if (Render == RenderEnum.gxui)
                        sb.AppendLine("Do " + base.GetEventNameFromId("LoadOptions"));                                        
                    break;                
            }

            return sb.ToString();
        }

        #endregion

        #region IVariablesGenerator Implementation

        // This is an iterator, so nothing runs until the result is enumerated. Outside gxui it
        // yields nothing. In gxui it yields three variables, keyed by the ids declared in the
        // class attributes: ToolbarOptions as gxuiToolbar, and ToolbarOption and MenuOption as
        // gxuiToolbarItem. The load code below relies on those ids.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
        {
            if (Render != RenderEnum.gxui)
                yield break;

            Variable variable;
            var webPanel = varParts.KBObject as WebPanel;

            // Each variable is created against the web panel's variable collection and then typed
            // by parsing the type name in the panel's model.
            variable = new Variable(webPanel.Variables);
            DataType.ParseInto(webPanel.Model, "gxuiToolbar", variable);
            yield return new FormVariable(variable, "ToolbarOptions");

            variable = new Variable(webPanel.Variables);
            DataType.ParseInto(webPanel.Model, "gxuiToolbarItem", variable);
            yield return new FormVariable(variable, "ToolbarOption");

            variable = new Variable(webPanel.Variables);
            DataType.ParseInto(webPanel.Model, "gxuiToolbarItem", variable);
            yield return new FormVariable(variable, "MenuOption");
        }

        #endregion

        #region IAbstractWebFormGenerator Members
        /// <summary>
        /// Gets the WebFormGenerator string content
        /// </summary>
        /// <param name="webFormPart">WebForm</param>
        /// <returns>WebFormGenerator string</returns>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            // With no children at all, nothing is emitted and the result is an empty string.
            // ApplyTransformation depends on this method producing a single root element whenever
            // it has action children.
            if (Children.Count() > 0)
            {
                // One full-width responsive table with a single row. The left region is appended
                // before the right, so left actions come first in the markup.
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ActionsContainerResponsiveTable"), "LanviRaTable_FullWidth"));
                sb.Append(WebLayoutHelper.BeginTableRow());

                {
                    AddActionsByRegion("ActionsContainerTableLeft", ref sb, webFormPart, Region_Enum.Left);
                    AddActionsByRegion("ActionsContainerTableRight", ref sb, webFormPart, Region_Enum.Right);
                }

                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());
            }

            return sb.ToString();
        }

        // Emits one cell for the given region, and only if some child reports that region. The
        // cell holds a nested table, named from the given control id, whose single row has one
        // cell per action. Left uses one container class and Right uses another. The filter is
        // lazy, so it is evaluated once by Count() and again by the foreach.
        private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
        {
            IEnumerable<BaseDesignerNode> actionsToRender = Children.Where(action => (action as IWebFormAction).Region == region);
            string alignContainer = (region == Region_Enum.Left) ? "LanviRaTableActionsLeftContainer" : "SELDAZOTableActionsRightContainer";
            if (actionsToRender.Count() > 0)
            {
                sb.Append(WebLayoutHelper.BeginTableCell());

                sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(tableConstant), alignContainer));
                sb.Append(WebLayoutHelper.BeginTableRow());

                foreach (IWebFormAction action in actionsToRender)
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

        #region HTML5 Actions Implementation

        // Compares each ActionNode child's Position string with the given value. It returns true
        // on the first match.
        public bool HasActionWithPosition(string region)
        {
            return Actions != null && Actions.FirstOrDefault(action => action.Position == region) != null;
        }

        // Combines children that implement IWebFormAction with the parent grid's enabled standard
        // actions, when there is a grid. Union drops duplicates by default equality, so an object
        // present in both lists appears once.
        public IEnumerable<IWebFormAction> GetAllIWebFormActions()
        {
            IEnumerable<IWebFormAction> listWebFormActions = base.Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>();
            if (this.GetEnabledStandardActions() != null)
            {
                listWebFormActions = listWebFormActions.Union(this.GetEnabledStandardActions());
            }
            return listWebFormActions;
        }

        public IEnumerable<IWebFormAction> GetActionsWithPosition(string position)
        {
            return GetAllIWebFormActions().Where(c => c.Position == position);
        }

        /// <summary>
        /// Gets the list of Parent Grid's Standard Actions that are enabled (have been defined). 
        /// </summary>
        /// <returns></returns>
        public IEnumerable<IWebFormAction> GetEnabledStandardActions()
        {
            // Returns null, not an empty sequence, when there is no grid parent. This is why
            // GetAllIWebFormActions checks for null before the Union.
            GridNode parentGrid = ParentGridNode;

            if(parentGrid == null)
            {
                return null;
            }

            return parentGrid.ExportGenerators.List.Where(x => x.ShouldBeGenerated);
        }        

        /// <summary>
        /// Get Webformactions that are not bounded to any page region
        /// </summary>
        /// <param name="layoutObject">the layout object (ie layout definition or the controlmap), not the layout content node</param>
        /// <returns></returns>
        public IEnumerable<IWebFormAction> GetOrphanActions(LayoutObject layoutObject)
        {
            // An action is an orphan when its Position string is not in the layout object's
            // AvailableActionsRegions. For example, an action at "Top" is an orphan when the
            // layout only offers the two grid-associated regions.
            return GetAllIWebFormActions().Where(c => !layoutObject.AvailableActionsRegions.Contains(c.Position));
        }


        /// <summary>
        /// generates the gxai that wraps the actions lists.
        /// </summary>
        /// <param name="webFormPart"></param>
        /// <param name="position">the table name to generate into</param>
        /// <param name="controlName"> the tablename to generate to</param>
        /// <returns></returns>
        public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject)
        {
            StringBuilder sb = new StringBuilder();

            // Only actions whose ShouldBeGenerated is true are kept. The position argument is
            // matched against each action's Position, not used as a table name.
            IEnumerable<IWebFormAction> actions = this.GetActionsWithPosition(position).Where(x => ((IWebFormAction)x).ShouldBeGenerated);
            // The left grid-associated region also collects orphan actions, so actions whose
            // region the layout lacks still render. These orphans are appended after the filter
            // and are not checked for ShouldBeGenerated.
            if(position == "Grid-Associated (Left)")
            {
                actions = actions.Concat(GetOrphanActions(layoutObject));
            }

            // A table is built only when at least one action remains. Otherwise the method returns
            // null rather than an empty string, and callers must treat null as "no table".
            if(actions.Any())
            {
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
            else
            {
                return null;
            }
        }
        #endregion

        #region IWebFormGenerator Members
        /// <summary>
        /// Gets the WebFormGenerator string content
        /// </summary>
        /// <param name="webFormPart">WebForm</param>
        /// <returns>WebFormGenerator string</returns>
        public string GetWebForm(WebFormPart webFormPart)
        {
            // Default mode writes a plain table with one row and two cells: left-region actions go
            // in the first cell and right-region actions in the right-aligned second cell. Every
            // child must implement both IWebFormAction and IWebFormGenerator, because the direct
            // casts throw otherwise. gxui mode writes one self-closing toolbar tag. Any other
            // render value yields an empty string.
            StringBuilder sb = new StringBuilder();
            var mode = this.Render;

            if (mode == RenderEnum.Default)
            {
                sb.Append(WebForm.BeginTable(String.Empty, "Table_Basic_Widht100Percent"));
                sb.Append("<TR>");
                sb.Append("<TD>");

                foreach (BaseDesignerNode childNode in Children)
                {
                    IWebFormAction action = (IWebFormAction)childNode;
                    IWebFormGenerator webforGenerator = (IWebFormGenerator)action;

                    if (action.Region == Region_Enum.Left)
                        sb.Append(webforGenerator.GetWebForm(webFormPart));
                }

                sb.Append("</TD>");                //Close Actions Left Cell
                sb.Append("<TD align=\"right\">");

                // A second full pass over the children, so right-region actions follow the closing
                // of the left cell regardless of where they sit in child order.
                foreach (BaseDesignerNode childNode in this.Children)
                {
                    IWebFormAction action = (IWebFormAction)childNode;
                    IWebFormGenerator webforGenerator = (IWebFormGenerator)action;

                    if (action.Region == Region_Enum.Right)
                        sb.Append(webforGenerator.GetWebForm(webFormPart));
                }

                sb.Append("</TD>");
                sb.Append("</TR>");
                sb.Append(WebForm.EndTable());
            }
            else if (mode == RenderEnum.gxui)
            {
                // The toolbar's items are not written here. They come from the ToolbarOptions
                // variable filled at run time by the LoadOptions code.
                sb.AppendFormat("<gxgxui.Toolbar {0} />", getGxUIToolbarPropertiesString());
            }

            return sb.ToString();
        }

        // Builds the toolbar tag's attributes, each followed by a space. Data binds to the
        // ToolbarOptions variable; its ampersand is written as an entity so the markup stays valid
        // XML when loaded later.
        string getGxUIToolbarPropertiesString()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(string.Format("ControlName=\"{0}\" ", GetControlNameFromId("ActionsToolbar")));
            sb.AppendFormat("Data=\"&amp;{0}\" ", GetVariableNameFromId("ToolbarOptions"));
            sb.Append("Width=\"100%\" ");

            return sb.ToString();
        }
        #endregion

        #region IApplyTransformation Members
        // With no ActionNode children there is nothing to insert, and the layout slot keeps its
        // content. The abstract web form is parsed as XML and only the inner content of its root
        // (the responsive table) is kept. For every node matching the slot's XPath, that content
        // replaces the node's children and the node's id becomes this node's responsive table
        // name. The layout's own element is therefore kept, not replaced.
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (!this.GetChildrenByType<ActionNode>().Any())
                return;

            //substitution contain table element - note: they only get substituted if they contain tags.
            XmlDocument actionsXml = new XmlDocument();
            actionsXml.LoadXml(this.GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            string actionsHtml = actionsXml.DocumentElement.InnerXml;

            LayoutDefinitionActionsNode actionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

            foreach (XmlNode node in xml.SelectNodes(actionsNode.AttributesTableXpathSearchExpression))
            {
                WebLayoutHelper.SetProperty(node, "id", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
                node.InnerXml = actionsHtml;   
            }
        }

        // Works like ApplyTransformation but for the HTML form. It uses GetWebForm output and the
        // slot's HTML XPath, and sets a controlName attribute instead of id. The Render mode
        // decides which markup GetWebForm returns, and so which content gets inserted.
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (!this.GetChildrenByType<ActionNode>().Any())
                return;

            //substitution contain table element - note: they only get substituted if they contain tags.
            XmlDocument actionsXml = new XmlDocument();
            actionsXml.LoadXml(this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            string actionsHtml = actionsXml.DocumentElement.InnerXml;

            LayoutDefinitionActionsNode actionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

            foreach (XmlNode node in htmlForm.SelectNodes(actionsNode.AttributesTableHTMLXpathSearchExpression))
            {
                WebLayoutHelper.SetProperty(node, "controlName", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
                node.InnerXml = actionsHtml;
            }
        }


        // Maps the layout slot's AttributesTable control name to this node's responsive table
        // name. The indexer overwrites any existing entry for that key instead of throwing on a
        // duplicate.
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionActionsNode actionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            controlNameMap[actionsNode.GetControlNameFromId("AttributesTable")] = this.GetControlNameFromId("ActionsContainerResponsiveTable");
        }
        #endregion

        #region Related with Events

        // Appends one toolbar item for the action. When the action yields security load code, that
        // code goes to the security builder, and the item is wrapped in If
        // ActivityList.Item(index).IsAuthorized ... EndIf; the out index is then one higher. For
        // example, an index of 3 with a check emits Item(3) and returns 4, while without a check
        // it returns 3 unchanged. The index must match the order in which load code is appended,
        // so each check reads its own activity slot.
        private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, string tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
        {
            string loadSDT = ac.GenerateSecuritySDTLoadCode();
            bool hasPermissionCheck = loadSDT != null;

            nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;

            if (hasPermissionCheck)
            {
                securityChecksb.AppendLine("//Check action security before loading");
                securityChecksb.Append(loadSDT);

                sbLoadUserControlSDT.AppendLine(String.Concat("If &", (FormDesignerPart.RootElement as BaseDesignerNode).GetVariableNameFromId("ActivityList"), ".Item(", nextSecurityActivityIndexBefore,
                         ").IsAuthorized"));

                nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore + 1;
            }

            // Each item reuses the single ToolbarOption variable, re-created with new() first so
            // earlier items added to a collection are not overwritten. The Id is the action's
            // internal name, which ExecuteAction matches against ButtonPressedId.
            sbLoadUserControlSDT.AppendLine(String.Concat("&", GetVariableNameFromId("ToolbarOption"), " = new()"));
            sbLoadUserControlSDT.AppendLine(String.Concat("&", GetVariableNameFromId("ToolbarOption"), ".Id = !\"", ac.InternalName, "\""));
            sbLoadUserControlSDT.AppendLine(String.Concat("&", GetVariableNameFromId("ToolbarOption"), ".Text = \"", ac.Caption, "\""));
            sbLoadUserControlSDT.AppendLine(String.Concat("&", GetVariableNameFromId("ToolbarOption"), ".Type = gxuiToolbarItemTypes.Button"));

            // Only image-type actions get an icon, built from the action's image name in the
            // model. The cast assumes such actions are BaseStandaloneAction.
            if (ac.Type == ActionTypeEnum.Image)
            {
                sbLoadUserControlSDT.AppendLine(String.Concat("&", GetVariableNameFromId("ToolbarOption"), ".Icon = ",
                  (ac as BaseStandaloneAction).Image.GetName(FormDesignerPart.Model), ".Link()"));
            }

            // Top-level actions go straight into the toolbar's Buttons. Grouped actions go into
            // the current MenuOption's Items, which the caller adds to the toolbar afterwards.
            if (addToMainMenu)
            {
                sbLoadUserControlSDT.AppendLine(String.Concat("&", GetVariableNameFromId("ToolbarOptions"), ".Buttons.Add(&", GetVariableNameFromId("ToolbarOption"), ")"));
            }
            else
            {
                sbLoadUserControlSDT.AppendLine(String.Concat("&", GetVariableNameFromId("MenuOption"), ".Items.Add(&", GetVariableNameFromId("ToolbarOption"), ")"));
            }

            if (hasPermissionCheck)
            {
                sbLoadUserControlSDT.AppendLine("EndIf");
            }

        }


        // Produces nothing outside gxui. Otherwise it emits one Do Case block with a Case per
        // selected action, comparing the toolbar's ButtonPressedId to the action's internal name.
        // The same internal name is used as the item Id in addActionToLoadEvent. The ".//Action"
        // expression selects by a descendant path rather than by direct children.
        [BaseDesignerNodeMethodImplementer("ExecuteAction")]
        public string GenerateExecuteActionCode()
        {
            if (Render != RenderEnum.gxui)
                return null;

            StringBuilder strExecuteMethod = new StringBuilder();
            strExecuteMethod.AppendLine(@"Do Case");

            foreach (ActionNode ac in SelectElements(".//Action"))
            {
                strExecuteMethod.AppendLine(String.Concat("Case ", GetControlNameFromId("ActionsToolbar"), ".ButtonPressedId = \"", ac.InternalName, "\""));
                strExecuteMethod.Append(ac.GenerateMainMethodContentForAction());
                strExecuteMethod.AppendLine();
            }

            strExecuteMethod.AppendLine(@"Endcase");

            return strExecuteMethod.ToString();
        }

        [BaseDesignerNodeMethodImplementer("LoadOptions")]
        public string GenerateLoadOptionsCode()
        {
            // Only Default returns null, so every other render value generates load code here.
            // Initialize emits the matching "Do" only for gxui.
            if (Render == RenderEnum.Default)
                return null;

            StringBuilder strSecurityMethod = new StringBuilder();
            StringBuilder strLoadUserControlSDTMethod = new StringBuilder();

            // The security builder collects every action's permission-loading code. The load
            // builder collects item creation. They are joined at the end so all permission data is
            // loaded and authorized before any item checks its IsAuthorized flag.
            strLoadUserControlSDTMethod.AppendLine(String.Concat("&", GetVariableNameFromId("ToolbarOptions"), " = new()"));

            // Activity indexes start at 1 and are threaded through every action, first top-level
            // and then grouped. Each checked action claims the next slot.
            int nextSecurityActivityIndex = 1;
            int nextSecurityActivityIndexTemp;

            #region Main actions
            //Generate code for main-level actions
            foreach (Nodes.ActionNode ac in GetChildrenByType<ActionNode>())
            {
                addActionToLoadEvent(ac, strSecurityMethod, strLoadUserControlSDTMethod, "", nextSecurityActivityIndex, true, out nextSecurityActivityIndexTemp);
                nextSecurityActivityIndex = nextSecurityActivityIndexTemp;
            }
            #endregion

            #region Groups
            //Generate code for actions inside groups (it goes in <gxui:Menu>)
            foreach (ActionGroupNode actionGroupNode in GetChildrenByType<ActionGroupNode>())
            {
                // One MenuOption is rebuilt per group with the group's internal name and caption
                // and the Menu item type. Its actions are added to its Items.
                strLoadUserControlSDTMethod.AppendLine(String.Concat("&", GetVariableNameFromId("MenuOption"), " = new()"));
                strLoadUserControlSDTMethod.AppendLine(String.Concat("&", GetVariableNameFromId("MenuOption"), ".Id = !\"", actionGroupNode.InternalName, "\""));
                strLoadUserControlSDTMethod.AppendLine(String.Concat("&", GetVariableNameFromId("MenuOption"), ".Text = \"", actionGroupNode.Caption, "\""));
                strLoadUserControlSDTMethod.AppendLine(String.Concat("&", GetVariableNameFromId("MenuOption"), ".Type = gxuiToolbarItemTypes.Menu"));

                foreach (ActionNode ac in actionGroupNode.GetChildrenByType<ActionNode>())
                {
                    addActionToLoadEvent(ac, strSecurityMethod, strLoadUserControlSDTMethod, "", nextSecurityActivityIndex, false, out nextSecurityActivityIndexTemp);
                    nextSecurityActivityIndex = nextSecurityActivityIndexTemp;
                }

                // A group is added to the toolbar only when at least one item survived its
                // authorization checks. For example, a group whose two actions are both
                // unauthorized produces no empty menu.
                strLoadUserControlSDTMethod.AppendLine(String.Concat("If &", GetVariableNameFromId("MenuOption"), ".Items.Count>0"));
                strLoadUserControlSDTMethod.AppendLine(String.Concat("&", GetVariableNameFromId("ToolbarOptions"), ".Buttons.Add(&", GetVariableNameFromId("MenuOption"), ")"));
                strLoadUserControlSDTMethod.AppendLine("EndIf\n");
            }
            #endregion

            // An index above 1 means at least one action registered a permission check. Only then
            // is the whole activity list authorized in one call, after all the load code and
            // before the item code.
            if (nextSecurityActivityIndex > 1)
                strSecurityMethod.AppendLine(@"SELDAZOIsAuthorizedActivityList.Call(&" + (FormDesignerPart.RootElement as BaseDesignerNode).GetVariableNameFromId("ActivityList") + ")");

            strSecurityMethod.AppendLine(strLoadUserControlSDTMethod.ToString());
            return strSecurityMethod.ToString();
        }

        // These generated methods take no declared parameters.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // Returning false means no user-defined parameters are kept for these methods.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        #endregion

        #region IAbstractWebFormGenerator members

        // Returns true when the render mode is not Default, or when the node sits directly under a
        // BaseGridNode.
        public bool HandlesActionInitialization
        {
            get { return Render != RenderEnum.Default || this.Parent is BaseGridNode; }
        }

        // Invocation is handled here only in non-Default modes, where ExecuteAction dispatches
        // button presses.
        public bool HandlesActionInvocation
        {
            get { return Render != RenderEnum.Default; }
        }

        // afterIndex is assigned first so the early return leaves the activity index unchanged. In
        // gxui mode no security code is returned here and false is reported; per-action checks are
        // generated inside LoadOptions instead. Other modes defer to the base implementation.
        public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            afterIndex = beforeIndex;

            // Render=gxui unsupported menu security
            if (Render == RenderEnum.gxui)
            {
                loadSDT = string.Empty;
                checkPermission = string.Empty;
                return false;
            }

            return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);
        }

        #endregion

        #region IDynamicLayoutContentNode Members

        // The gxui toolbar renders every action with its image, regardless of each action's own
        // setting.
        public bool AlwaysRendersImages
        {
            get { return this.Render == RenderEnum.gxui; }
        }

        // The gxui toolbar renders every action with its tooltip, as with images above.
        public bool AlwaysRendersTooltips
        {
           get { return this.Render == RenderEnum.gxui; }
        }
        # endregion

        #region Layout integration

        // Applies only when a slot name is set and the parent is a LayoutContentNode. It searches
        // the parent's layout UI elements for the actions slot with that internal name and returns
        // its default button class. It returns null when there is no slot name, no layout parent,
        // or no matching slot.
        internal ClassType GetLayoutDefinedButtonClassValue()
        {
            if (!string.IsNullOrEmpty(this.LayoutSlotName) && (this.Parent is LayoutContentNode))
            {
                LayoutDefinitionActionsNode actionsNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => (c is LayoutDefinitionActionsNode) && ((LayoutDefinitionActionsNode)c).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
                return actionsNode == null ? null : actionsNode.DefaultButtonClass;
            }
            return null;
        }

        // Same slot lookup as the button class, returning the slot's default image class.
        internal ClassType GetLayoutDefinedImageClassValue()
        {
            if (!string.IsNullOrEmpty(this.LayoutSlotName) && (this.Parent is LayoutContentNode))
            {
                LayoutDefinitionActionsNode actionsNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => (c is LayoutDefinitionActionsNode) && ((LayoutDefinitionActionsNode)c).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
                return actionsNode == null ? null : actionsNode.DefaultImageClass;
            }
            return null;
        }

        // Same slot lookup again, returning the default text class.
        internal ClassType GetLayoutDefinedTextClassValue()
        {
            if (!string.IsNullOrEmpty(this.LayoutSlotName) && (this.Parent is LayoutContentNode))
            {
                LayoutDefinitionActionsNode actionsNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => (c is LayoutDefinitionActionsNode) && ((LayoutDefinitionActionsNode)c).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
                return actionsNode == null ? null : actionsNode.DefaultTextClass;
            }
            return null;
        }

        // Same slot lookup again. The slot's default action type is returned as object so that
        // null can stand for "no layout default", and callers must cast the result back.
        internal object GetDefaultActionType()
        {
            if (!string.IsNullOrEmpty(this.LayoutSlotName) && (this.Parent is LayoutContentNode))
            {
                LayoutDefinitionActionsNode actionsNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => (c is LayoutDefinitionActionsNode) && ((LayoutDefinitionActionsNode)c).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
                return actionsNode == null ? null : (object)actionsNode.DefaultType;
            }
            return null;
        }
        #endregion

        #region IWebFormHelp<string>

        // A fixed help page identifier for this node type.
        public override int GetHelpPageId()
        {
            return 19921;
        }
        #endregion        
    }
}

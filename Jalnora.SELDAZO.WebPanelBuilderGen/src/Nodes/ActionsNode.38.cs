/*
 * Groups action children and turns them into form markup and event code. The Render property picks
 * the output: RenderEnum.gxui gives a toolbar user control bound to a structured variable, and
 * RenderEnum.gx gives a plain table with a left cell and a right-aligned cell. The abstract
 * (responsive) layout always gives a responsive table with one sub-table per region. In gxui mode,
 * GetVariables declares the toolbar variables, Initialize adds a Do of LoadOptions to new code,
 * GenerateLoadOptionsCode fills the toolbar with security checks, and GenerateExecuteActionCode
 * dispatches on the pressed button id. The layout methods find the slot named by LayoutSlotName,
 * replace its content with the generated markup and map its control name. The export action is
 * built lazily from either the dummy grid or the parent grid.
 */
using System;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System.Collections.Generic;
using Metadata = Jalnora.SELDAZO.ObjectDesigner.Generator;
using System.Collections;
using System.Linq;
using System.Text;
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties;
using Dom = Artech.Common.Framework.Dom;
using LanviRa.Resources;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Util = LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Actions;
using System.Xml;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Framework;
using Jalnora.SELDAZO.Common.Report;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using System.ComponentModel;
using Artech.Genexus.Common.CustomTypes;
using Class = Artech.Genexus.Common.Variable;
using Encoding = System.Text.Encoding;
using System.IO;
using Artech.Architecture.Common.Properties;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("ActionsToolbar", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "{InternalName}_Toolbar", false)]
    [ControlDef("ActionsContainerTableLeft", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "ActionsContainerTableLeft_{InternalName}", true)]
    [ControlDef("ActionsContainerTableRight", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "ActionsContainerTableRight_{InternalName}", true)]
    [ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "ResponsiveTable_ContainerNode_{InternalName}", true)]
    [MethodDef("ExecuteAction", MethodType_Enum.Standard, MethodVisibilityType_Enum.Protected, "{InternalName}_Toolbar.ButtonPressed", true)]
    [MethodDef("LoadOptions", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Protected, "'E_LoadOptions({InternalName})'", true)]
    [VariableDef("ToolbarOptions", VariableVisibilityType_Enum.Member, "{InternalName}_ToolbarOptions", true)]
    [VariableDef("ToolbarOption", VariableVisibilityType_Enum.Member, "{InternalName}_ToolbarOption", true)]
    [VariableDef("MenuOption", VariableVisibilityType_Enum.Member, "{InternalName}_ToolbarMenu", true)]
    [NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(Icons), InternalNameVisible = false)]
    public partial class ActionsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IInitialize, IMethodsGenerator, IBaseDesignerNode, INodeIsVisibleProperty, IDynamicLayoutContentNode
    {       
        /// <summary>
        /// Used to handle the dummy nodes to represent the standard actions        
        /// </summary>
        internal GridNode DummyActionsGridNode
        {
            // Write-only. When set, ExportAction uses this grid before looking at Parent, so an
            // export action can exist even when this node is not under a GridNode.
            set
            {
                _dummyActionsGridNode = value;
            }
        }

        /// <summary>
        /// Gets the actions in this node.
        /// </summary>
        public IEnumerable<ActionNode> Actions
        {
            get
            {
                // Computed from the current children on every get, so it reflects nodes added or
                // removed after the node was created.
                return GetChildrenByType<ActionNode>();
            }
        }

        // Chooses the output path: gxui gives the toolbar control, its variables and its load and
        // dispatch code; gx gives a plain HTML table and turns off action initialization and
        // invocation handling unless the parent is a grid.
        [BaseDesignerNodeVisibleResolver("")]
        [DefaultValue("Default")]
        [Category("Appearance")]
        [NodePropertyDefinition()]
        public RenderEnum Render
        {
            get
            {                
                return (GetPropertyValue<RenderEnum>("Render"));
            }
            set
            {
                SetPropertyValue("Render", value);
            }
        }

        // Read-only in the designer. Holds the InternalName of the LayoutDefinitionActionsNode
        // that the transformation methods and the Get...Value lookups below search for.
        [ReadOnly(true)]
        [NodePropertyDefinition()]
        [DefaultValue("")]
        public string LayoutSlotName
        {
            get
            {
                return (GetPropertyValue<string>("LayoutSlotName"));
            }
            set
            {
                SetPropertyValue("LayoutSlotName", value);
            }
        }

        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Render is shown only when the root WebFormNode uses the GX form generator. Render is
            // the only property in this class routed here, so any other name throws.
            if (propertyName == "Render")
                return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GX;
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            StringBuilder sb = new StringBuilder();
            // Only Event_Type.New with gxui rendering adds code: a Do of the LoadOptions event, so
            // new event code loads the toolbar items. All other cases return an empty string.
            switch (event_type)
            {
                case Event_Type.New:
                    if (this.Render == RenderEnum.gxui)
                        sb.AppendFormat("\r\nDo {0}", GetEventNameFromId("LoadOptions"));
                    break;
                case Event_Type.Rename:
                case Event_Type.PreDelete:
                default:
                    break;
            }
            return sb.ToString();
        }


        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
        {
            // The variables exist only in gxui mode. The ids passed to FormVariable match the
            // VariableDef ids on the class, which is how GetVariableNameFromId finds their names
            // later.
            if (this.Render == RenderEnum.gxui)
            {
                WebPanel wp = varParts.KBObject as WebPanel;

                Variable vRSDTToolbar = new Variable(wp.Variables);
                DataType.ParseInto(wp.Model, "gxuiToolbar", vRSDTToolbar);
                yield return new FormVariable(vRSDTToolbar, "ToolbarOptions");

                // The same item type is declared twice. ToolbarOption is the item being built, and
                // MenuOption is the menu item that collects nested actions in
                // GenerateLoadOptionsCode.
                Variable vToolbarItem = new Variable(wp.Variables);
                DataType.ParseInto(wp.Model, "gxuiToolbarItem", vToolbarItem);
                yield return new FormVariable(vToolbarItem, "ToolbarOption");

                Variable vRSDTToolbarItem = new Variable(wp.Variables);
                DataType.ParseInto(wp.Model, "gxuiToolbarItem", vRSDTToolbarItem);
                yield return new FormVariable(vRSDTToolbarItem, "MenuOption");
            }
        }

        #region ActionsContainer interface

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            // With no children, nothing is emitted. Otherwise the output is one responsive table
            // with one row, holding the left region's cell and then the right region's cell. For
            // example, two Left actions and no Right action give a single cell with a two-cell
            // table inside.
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

        private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
        {
            // Each child is read through IWebFormAction to get its Region. Where is deferred, so
            // this filter runs once for Count() and again in the foreach.
            IEnumerable<BaseDesignerNode> standardActions = Children.Where((node) => ((node as IWebFormAction).Region == region));
            // Right gets the right-container class. Left and any other region get the
            // left-container class.
            string tableClass = (region == Region_Enum.Right) ? "K2BTableActionsRightContainer" : "LanviRaTableActionsLeftContainer";
            // A region with no actions emits no cell at all, so the row can end up with only one
            // cell.
            if (standardActions.Count() > 0)
            {
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(tableConstant), tableClass));
                sb.Append(WebLayoutHelper.BeginTableRow());
                foreach (IWebFormAction action in standardActions)
                {
                    sb.Append(WebLayoutHelper.BeginTableCell(null, "LanviRaTableCell_ActionContainer"));
                    sb.Append((action as IAbstractWebFormGenerator).GetAbstractWebForm(webFormPart));
                    sb.Append(WebLayoutHelper.EndTableCell());
                }                
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());
                sb.Append(WebLayoutHelper.EndTableCell());
            }
        }

        public IWebFormAction ExportAction()
        {
            GridNode node = null;
            // The dummy grid wins over Parent. If neither gives a grid, no export action exists.
            if (_dummyActionsGridNode != null)
            {
                //When generating the grid for the transformation, for example, these dummy grids do not use the dummy node, so 
                //we have to get the proper grid.
                node = _dummyActionsGridNode;
            }
            else if (Parent != null && Parent is GridNode)
            {
                node = Parent as GridNode;
            }                                                    
            if (node != null)
            {
                // The export action is returned only while the grid says an export should be
                // generated. It is created once, cached in _exportAction and reused on every later
                // call.
                if (node.ShouldGenerateExport())
                {
                    if (_exportAction == null)
                        _exportAction = new ExportAction(node.ExportGenerator.ExportSpreadSheet, node);   
                    return _exportAction;
                }                
            }
            return null;
        }

        public bool HasActionWithPosition(string region)
        {
            // Matches on the exact Position string, such as "Grid-Associated (Left)". The export
            // action counts as well, because it is not a child node.
            if (!(Actions == null) && Actions.Where((action) => action.Position == region).Count() > 0) return (true);
            else if (ExportAction() != null && ExportAction().Position == region) return true;
            return false;
        }

        /// <summary>
        /// Retrieves all the WebFormActions in the ActionsNode.
        /// ActionNodes work as wrappers to another types of WebFormActions
        /// GridNodes (for example) implement the IWebFormAction behavior
        /// </summary>
        /// <returns></returns>
        public IEnumerable<IWebFormAction> GetAllIWebFormActions()
        {
            // Children that implement IWebFormAction are combined with the standard actions, which
            // is only the export action. Union drops duplicates by default equality, so an action
            // present in both lists appears once.
            if (GetStandardActions() != null)
                return Children.Where((c) => c is IWebFormAction).Cast<IWebFormAction>().Union(GetStandardActions());
            else
                return Children.Where((c) => c is IWebFormAction).Cast<IWebFormAction>();
        }

        public IEnumerable<IWebFormAction> GetActionsWithPosition(string position)
        {
            return (GetAllIWebFormActions().Where((action) => action.Position == position));
        }

        public IEnumerable<IWebFormAction> GetStandardActions()
        {
            // Yields zero or one item: the export action when ExportAction returns one.
            if (ExportAction() != null)
                yield return ExportAction();
        }        

        public IEnumerable<IWebFormAction> GetOrphanActions(LayoutObject layoutObject)
        {
            // An orphan is any action whose Position is not in the layout's
            // AvailableActionsRegions. For example, an action positioned in a region the layout
            // does not offer has no slot to go to.
            return (GetAllIWebFormActions().Where((c) => !layoutObject.AvailableActionsRegions.Contains(c.Position)));
        }

        // Builds one table with one row and one cell per action, each cell using cellClass.
        // Returns null rather than an empty string when no action matches.
        public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject)
        {
            IEnumerable<IWebFormAction> actions = GetActionsWithPosition(position);
            StringBuilder sb;
            // Orphan actions are appended only to the "Grid-Associated (Left)" area, so they are
            // rendered there and not lost.
            if (position == "Grid-Associated (Left)")
            {
                // We need to insert the orphan actions in the Grid-Associated (Left) area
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
                    sb.Append((action as IAbstractWebFormGenerator).GetAbstractWebForm(webFormPart));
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
            StringBuilder sb = new StringBuilder();
            // Any Render value other than gxui or gx produces an empty string.
            if (this.Render == RenderEnum.gxui)
            {
                // The whole toolbar is one self-closing user control tag. Its items come at run
                // time from the variable that LoadOptions fills, not from the children rendered
                // here.
                sb.AppendFormat("<gxgxui.Toolbar {0} />", getGxUIToolbarPropertiesString());
            }
            else if (this.Render == RenderEnum.gx)
            {
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));
                sb.Append("<TR>");

                sb.Append("<TD>");
                // The foreach casts every child to IWebFormAction, so every child must implement
                // it. The children are walked twice, once per region, and actions in any other
                // region are not written on this path.
                foreach (IWebFormAction action in Children)
                {
                    if (action.Region == Region_Enum.Left)
                        sb.Append((action as IWebFormGenerator).GetWebForm(webFormPart));
                }
                sb.Append("</TD>");

                // The right region gets its own right-aligned cell, so its actions sit at the far
                // edge of the full-width table.
                sb.Append("<TD align=\"right\">");
                foreach (IWebFormAction action in Children)
                {
                    if (action.Region == Region_Enum.Right)
                        sb.Append((action as IWebFormGenerator).GetWebForm(webFormPart));
                }
                sb.Append("</TD>");

                sb.Append("</TR>");
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
            }
            return sb.ToString();
        }


        /// <summary>
        /// Get an isolated anchor control configured by its parent node properties.
        /// </summary>
        /// <returns>Proper string value for gxui control.</returns>
        private string getGxUIToolbarPropertiesString()
        {
            // Each attribute ends with a trailing space, so the result can be inserted directly
            // into the tag. For example, the output looks like ControlName="T" Data="&amp;V"
            // Width="100%" plus a trailing space.
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ControlName=\"{0}\" ", this.GetControlNameFromId("ActionsToolbar"));
            // The Data attribute binds the toolbar to the ToolbarOptions variable filled by
            // LoadOptions; &amp; escapes the ampersand inside the XML attribute.
            sb.AppendFormat("Data=\"&amp;{0}\" ", this.GetVariableNameFromId("ToolbarOptions"));
            sb.Append("Width=\"100%\" ");            
            return sb.ToString();
        }

        #endregion

        #region IApplyTransformation Members

        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            // Only ActionNode children trigger the transformation. A node holding only ComboNode
            // menus leaves the layout XML unchanged.
            if (GetChildrenByType<ActionNode>().Any())
            {                
                XmlDocument doc = new XmlDocument();                
                // The generated markup must parse as one XML element. DocumentElement.InnerXml
                // then drops the outer responsive table and keeps its row, and the slot element
                // takes the outer table's place.
                doc.LoadXml(GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
                string abstractHtml = doc.DocumentElement.InnerXml;

                // The layout must define a slot whose InternalName equals LayoutSlotName. The cast
                // result is used directly on the next line.
                LayoutDefinitionActionsNode actionsLayoutSlot = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault((n) => n.InternalName == LayoutSlotName);

                foreach (XmlNode node in xml.SelectNodes(actionsLayoutSlot.AttributesTableXpathSearchExpression))
                {
                    // Every element matched by the slot's XPath receives the responsive table's
                    // name as its id, so code that refers to that control name finds the slot
                    // element.
                    WebLayoutHelper.SetProperty(node, "id", GetControlNameFromId("ActionsContainerResponsiveTable"));
                    node.InnerXml = abstractHtml;
                }
            }
        }

        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            string abstractHtml;
            LayoutDefinitionActionsNode actionsLayoutSlot;

            if (GetChildrenByType<ActionNode>().Any())
            {
                XmlDocument doc = new XmlDocument();
                // Same steps as ApplyTransformation, but for the HTML form. It uses GetWebForm's
                // markup, the slot's HTML XPath, and the controlName attribute instead of id.
                doc.LoadXml(GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
                abstractHtml = doc.DocumentElement.InnerXml;

                actionsLayoutSlot = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault((n) => n.InternalName == this.LayoutSlotName);

                foreach (XmlNode node in htmlForm.SelectNodes(actionsLayoutSlot.AttributesTableHTMLXpathSearchExpression))
                {
                    WebLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("ActionsContainerResponsiveTable"));
                    node.InnerXml = abstractHtml;
                }
            }
        }

        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionActionsNode actionsLayoutSlot = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault((n) => n.InternalName == LayoutSlotName);
            // Maps the slot's AttributesTable control name to this node's responsive table name.
            // The indexer overwrites an existing entry instead of throwing, and the variable maps
            // are left untouched.
            controlNameMap[actionsLayoutSlot.GetControlNameFromId("AttributesTable")] = this.GetControlNameFromId("ActionsContainerResponsiveTable");                      
        }

        #endregion

        #region Action Invocation interface

        #region Generating code for Load event

        private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, String tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
        {
            // A non-null result means the action needs a permission check. Its load code goes into
            // securityChecksb and its item code is wrapped in an If on the activity list.
            string loadActionSDT = (string)ac.GenerateSecuritySDTLoadCode("");
            bool securityCheck = loadActionSDT != null;
            nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;
            if (securityCheck)
            {
                securityChecksb.AppendFormat("//Check action security before loading\n");
                securityChecksb.AppendFormat("{0}\n", loadActionSDT);
                // The item reads activity-list position nextSecurityActivityIndexBefore, and the
                // counter then advances by one. For example, actions A (secured), B (not secured)
                // and C (secured), starting at 1, make A check Item(1) and C check Item(2), and
                // the counter ends at 3.
                sbLoadUserControlSDT.AppendFormat("If &{0}.Item({1}).IsAuthorized\n", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore);
                nextSecurityActivityIndexAfter++;
                // The extra tab only indents the item lines inside the If. Unsecured actions keep
                // the caller's indentation.
                tabs = (string)(tabs + "\t");
            }
            sbLoadUserControlSDT.AppendFormat("{1}&{0} = new()\n", this.GetVariableNameFromId("ToolbarOption"), tabs);
            // The Id is the action's InternalName. GenerateExecuteActionCode compares
            // ButtonPressedId against the same value, so the two must stay in step.
            sbLoadUserControlSDT.AppendFormat("{2}&{0}.Id = !\"{1}\"\n", this.GetVariableNameFromId("ToolbarOption"), ac.InternalName, tabs);
            sbLoadUserControlSDT.AppendFormat("{2}&{0}.Text = \"{1}\"\n", this.GetVariableNameFromId("ToolbarOption"), ac.Caption, tabs);
            sbLoadUserControlSDT.AppendFormat("{1}&{0}.Type = gxuiToolbarItemTypes.Button\n", this.GetVariableNameFromId("ToolbarOption"), tabs);

            // Only image actions get an Icon, set from the image name's Link().
            if (ac.Type == ActionTypeEnum.Image)
            {
                sbLoadUserControlSDT.AppendFormat("{2}&{0}.Icon = {1}.Link()\n", this.GetVariableNameFromId("ToolbarOption"), ac.Image.GetName(this.FormDesignerPart.Model), tabs);
            }                        

            // Top-level actions are added to the toolbar's Buttons. Menu actions are added to the
            // Items of the MenuOption variable, which GenerateLoadOptionsCode must have created
            // with new() before this call.
            if (addToMainMenu)
                sbLoadUserControlSDT.AppendFormat("{2}&{1}.Buttons.Add(&{0})\n", this.GetVariableNameFromId("ToolbarOption"), this.GetVariableNameFromId("ToolbarOptions"), tabs);
            else
                sbLoadUserControlSDT.AppendFormat("{2}&{1}.Items.Add(&{0})\n", this.GetVariableNameFromId("ToolbarOption"), this.GetVariableNameFromId("MenuOption"), tabs);

            if (securityCheck)
                sbLoadUserControlSDT.AppendFormat("EndIf\n");

        }
        
        [BaseDesignerNodeMethodImplementer("ExecuteAction")]
        public string GenerateExecuteActionCode()
        {
            // Only gxui has a toolbar that raises ButtonPressed, so every other render gets no
            // dispatch code.
            if (this.Render != RenderEnum.gxui)
                return null;
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("Do Case\n");
            // Each selected action gets one Case that compares the pressed id with its
            // InternalName, followed by that action's own main-method code.
            foreach (ActionNode ac in this.SelectElements(".//Action"))
            {
                sb.AppendFormat("Case {0}.ButtonPressedId = \"{1}\"\n", GetControlNameFromId("ActionsToolbar"), ac.InternalName);
                sb.Append(ac.GenerateMainMethodContentForAction());
                sb.AppendLine();
            }
            sb.AppendFormat("Endcase\n");
            return sb.ToString();
        }

        [BaseDesignerNodeMethodImplementer("LoadOptions")]
        public string    GenerateLoadOptionsCode()
        {
            // Only gx returns null, so gxui and any other render value produce load code.
            if (this.Render == RenderEnum.gx)
                return null;

            StringBuilder sb = new StringBuilder();
            StringBuilder generateSDTMenu = new StringBuilder();
            generateSDTMenu.AppendFormat("&{0} = new()\n", this.GetVariableNameFromId("ToolbarOptions"));
            // Activity-list positions start at 1. The counter is threaded through every
            // addActionToLoadEvent call, across top-level actions and menu actions, so each
            // secured action gets a distinct position in load order.
            int nextSecurityActivityIndex = 1;
            foreach (ActionNode ac in this.GetChildrenByType<ActionNode>())
            {
                addActionToLoadEvent(ac, sb, generateSDTMenu, "", nextSecurityActivityIndex, true, out nextSecurityActivityIndex);
            }
            // Each ComboNode becomes a menu item. It is created fresh for each menu, its actions
            // are added to its Items, and it joins the toolbar only if at least one item was
            // added.
            foreach (ComboNode menu in this.GetChildrenByType<ComboNode>())
            {
                generateSDTMenu.AppendFormat("&{0} = new()\n", this.GetVariableNameFromId("MenuOption"));
                generateSDTMenu.AppendFormat("&{0}.Id = !\"{1}\"\n", this.GetVariableNameFromId("MenuOption"), menu.InternalName);
                generateSDTMenu.AppendFormat("&{0}.Text = \"{1}\"\n", this.GetVariableNameFromId("MenuOption"), menu.Caption);
                generateSDTMenu.AppendFormat("&{0}.Type = gxuiToolbarItemTypes.Menu\n", this.GetVariableNameFromId("MenuOption"));

                foreach (ActionNode ac in menu.GetChildrenByType<ActionNode>())
                {
                    addActionToLoadEvent(ac, sb, generateSDTMenu, "", nextSecurityActivityIndex, false, out nextSecurityActivityIndex);
                }

                // A menu whose actions were all skipped by the permission checks is left off the
                // toolbar, so no empty menu appears.
                generateSDTMenu.AppendFormat("If &{0}.Items.Count>0\n", this.GetVariableNameFromId("MenuOption"));
                generateSDTMenu.AppendFormat("&{1}.Buttons.Add(&{0})\n", this.GetVariableNameFromId("MenuOption"), this.GetVariableNameFromId("ToolbarOptions"));
                generateSDTMenu.AppendFormat("EndIf\n");
            }

            // A value above 1 means at least one secured action was found. Only then is the
            // authorization call emitted, after the activity-list load lines and before the
            // toolbar code that reads IsAuthorized.
            if (nextSecurityActivityIndex > 1)
            {
                sb.AppendFormat("K2BIsAuthorizedActivityList.Call(&{0})\n", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"));
            }
            // The final order is the security load lines, the optional authorization call, and
            // then the toolbar and menu building code.
            sb.AppendLine(generateSDTMenu.ToString());
                        
            return (sb.ToString());
        }        
        #endregion

        public string GetMethodParameters(MethodDefAttribute method)
        {
            // These methods take no parameters, and KeepUserParameters returning false means no
            // user-written parameters are kept.
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        public bool HandlesActionInitialization
        {
            get
            {
                // In gx mode, initialization is still handled here when the node sits under a
                // BaseGridNode.
                return (Render != RenderEnum.gx || Parent is BaseGridNode);
            }
        }

        public bool HandlesActionInvocation
        {
            get { return Render != RenderEnum.gx; }
        }

        public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            // In gxui mode, the base security code is skipped: the outputs are empty, false is
            // returned and the index is unchanged. The permission checks are emitted inside
            // GenerateLoadOptionsCode instead.
            if (this.Render == RenderEnum.gxui)
            {
                loadSDT = string.Empty;
                checkPermission = string.Empty;
                afterIndex = beforeIndex;
                return false;
            }
            return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
        }

        // The toolbar control always shows images and tooltips, so these are true only for gxui.
        public bool AlwaysRendersImages { get { return this.Render == RenderEnum.gxui; } }

        public bool AlwaysRendersTooltips { get { return this.Render == RenderEnum.gxui; } }
        
        internal ClassType GetLayoutDefinedButtonClassValue()
        {
            // The three Get...Value lookups share one rule. They return null when LayoutSlotName
            // is empty, when the parent is not a LayoutContentNode, or when no
            // LayoutDefinitionActionsNode with that InternalName exists. Otherwise they return
            // that slot's default class.
            if (string.IsNullOrEmpty(LayoutSlotName) || !(Parent is LayoutContentNode))
                return null;
            LayoutDefinitionActionsNode layoutActionsNode = (Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault((c) => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;
            
            return layoutActionsNode == null ? null : layoutActionsNode.DefaultButtonClass;
        }
        internal ClassType GetLayoutDefinedImageClassValue()
        {
            if (string.IsNullOrEmpty(LayoutSlotName) || !(Parent is LayoutContentNode))
                return null;
            LayoutDefinitionActionsNode layoutActionsNode = (Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault((c) => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;
            
            return layoutActionsNode == null ? null : layoutActionsNode.DefaultImageClass;
        }
        internal ClassType GetLayoutDefinedTextClassValue()
        {
            if (string.IsNullOrEmpty(LayoutSlotName) || !(Parent is LayoutContentNode))
                return null;
            LayoutDefinitionActionsNode layoutActionsNode = (Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault((c) => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;

            return layoutActionsNode == null ? null : layoutActionsNode.DefaultTextClass;
        }

        internal object GetDefaultActionType()
        {
            // Unlike the class lookups, an empty slot name is checked before the parent type.
            // Either failure still returns null.
            if (string.IsNullOrEmpty(LayoutSlotName))
                return null;
            if (Parent is LayoutContentNode)
            {
                LayoutDefinitionActionsNode layoutActionsNode = (Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault((c) => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;
                ActionTypeEnum? def = null;

                // When the slot is missing, the null ActionTypeEnum? boxes to a null reference.
                // Callers therefore get either null or a boxed default type.
                return (layoutActionsNode == null) ? def : layoutActionsNode.DefaultType;
            }
            
            return null;
        }          

        #endregion

        #region help code
        public override int GetHelpPageId()
        {
            // A constant value that depends neither on Render nor on the children.
            return 19921;
        }
        #endregion
    }
}

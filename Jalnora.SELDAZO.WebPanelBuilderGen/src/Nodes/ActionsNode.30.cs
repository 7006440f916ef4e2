/*
 * Builds the designer node for a container of actions in a web panel, and generates its markup,
 * variables and event code from the child action and combo nodes. With the Default render mode the
 * actions are laid out as an HTML table that splits them into left and right cells. With gxui the
 * node emits one toolbar control. A generated LoadOptions routine fills that toolbar's options
 * variable, and a generated Do Case block dispatches its button presses. The class attributes
 * declare variables, methods and controls whose names come from the internal name, and the
 * generators look those names up by id. When the node fills a layout slot, it injects its parsed
 * markup into the slot's matching cells and reads default classes and types from the slot
 * definition.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using Artech.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [VariableDef("MenuOption", VariableVisibilityType_Enum.Public, "{InternalName}_ToolbarMenu")]
    [VariableDef("ToolbarOptions", VariableVisibilityType_Enum.Public, "{InternalName}_ToolbarOptions")]
    [VariableDef("ToolbarOption", VariableVisibilityType_Enum.Public, "{InternalName}_ToolbarOption")]
    [MethodDef("LoadOptions", MethodType_Enum.Procedure, MethodVisibilityType_Enum.PrivateInWebUserControl, "'E_LoadOptions({InternalName})'", true)]
    [MethodDef("ExecuteAction", MethodType_Enum.WorkLayer, MethodVisibilityType_Enum.PrivateInWebUserControl, "{InternalName}_Toolbar.ButtonPressed", true)]
    [ControlDef("ActionsToolbar", ControlType_Enum.WebStandard, ControlVisibilityType_Enum.PrivateInWebUserControl, "{InternalName}_Toolbar", false)]
    [ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.WebStandard, ControlVisibilityType_Enum.PrivateInWebUserControl, "ResponsiveTable_ContainerNode_{InternalName}")]
    [ControlDef("ActionsContainerTableLeft", ControlType_Enum.WebStandard, ControlVisibilityType_Enum.PrivateInWebUserControl, "ActionsContainerTableLeft_{InternalName}")]
    [ControlDef("ActionsContainerTableRight", ControlType_Enum.WebStandard, ControlVisibilityType_Enum.PrivateInWebUserControl, "ActionsContainerTableRight_{InternalName}")]
    [NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(Icons), InternalNameVisible = false)]

    public partial class ActionsNode: BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator,IInitialize, INodeIsVisibleProperty, IDynamicLayoutContentNode
    {
        // Set-only. When set, ExportAction uses this grid in preference to the parent node to
        // decide whether an export action exists.
        internal GridNode DummyActionsGridNode
        {
            set { _dummyActionsGridNode = value; }
        }

        // Yields only the children typed as ActionNode. Unlike GetAllIWebFormActions, it never
        // adds the standard export action.
        public IEnumerable<ActionNode> Actions
        {
            get
            {
                return GetChildrenByType<ActionNode>();
            }
        }

        
        // Switches the generators below between table output (Default) and toolbar output (gxui).
        // IsVisibleProperty decides whether the property is shown.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [DefaultValue("Default")]
        [Category("Appearance")]
        public RenderEnum Render
        {
            get { return GetPropertyValue<RenderEnum>("Render"); }
            set { SetPropertyValue("Render", value); }
        }


        // Read-only in the property grid. It is matched against the InternalName of the layout
        // definition's children to find the slot this node fills. An empty value makes the
        // GetLayoutDefined* methods return null.
        [NodePropertyDefinition]
        [ReadOnly(true)]
        [DefaultValue("")]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        #region INodeIsVisibleProperty

        // Only "Render" has a resolver. It is shown when the root web form's WebFormGenerator
        // differs from the enum's default value. Any other property name throws, and the message
        // names the property and this node's path.
        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "Render")
            {
                return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum));
            }
            throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }
        #endregion

        // Only the AfterInitialization event under gxui produces code: a leading line break, then
        // a Do of the LoadOptions event, so the toolbar is filled once initialization ends. Every
        // other case returns an empty string.
        string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            StringBuilder sb = new StringBuilder();

            switch (event_type)
            {
                case Event_Type.AfterInitialization:
                    if (Render == RenderEnum.gxui)
                    {
                        {
                            sb.AppendFormat("\r\nDo {0}", GetEventNameFromId("LoadOptions"));
                        }
                    }
                    break;
            }
            return sb.ToString();
        }

        #region IVariableGenerator Members

        // A lazy iterator that yields nothing unless Render is gxui. In that case it yields three
        // variables in a fixed order: a gxuiToolbar for ToolbarOptions, then two gxuiToolbarItem
        // variables for ToolbarOption and MenuOption. The load code uses these as the toolbar, a
        // button and a menu.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varParts)
        {
            WebPanel webPanel = varParts.KBObject as WebPanel;
            if (Render == RenderEnum.gxui)
            {
                Variable variable = new Variable(webPanel.Variables);
                DataType.ParseInto(webPanel.Model, "gxuiToolbar", variable);
                yield return new FormVariable(variable, "ToolbarOptions");

                variable = new Variable(webPanel.Variables);
                DataType.ParseInto(webPanel.Model, "gxuiToolbarItem", variable);
                yield return new FormVariable(variable, "ToolbarOption");

                variable = new Variable(webPanel.Variables);
                DataType.ParseInto(webPanel.Model, "gxuiToolbarItem", variable);
                yield return new FormVariable(variable, "MenuOption");
            }
        }
        #endregion

        #region IAbstractWebFormGenerator
        // Returns an empty string when there are no children. Otherwise it wraps everything in one
        // full-width responsive table row with the left-region cell before the right-region cell.
        // ApplyTransformation loads this output as XML, so it must have a single root.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            if (this.Children.Count() > 0)
            {
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ActionsContainerResponsiveTable"), "LanviRaTable_FullWidth"));
                sb.Append(WebLayoutHelper.BeginTableRow());
                AddActionsByRegion("ActionsContainerTableLeft",ref sb, webFormPart, Region_Enum.Left);
                AddActionsByRegion("ActionsContainerTableRight",ref sb, webFormPart, Region_Enum.Right);
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());
            }
            return sb.ToString();
        }

        // The query is deferred, so Count() and the foreach each walk the children again. Every
        // child is cast to IWebFormAction to read its Region. When a region has no actions,
        // nothing is appended, so the row can end up with zero, one or two cells.
        private void AddActionsByRegion(string tableConstant,ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
        {
            var splittedActionsList = from action in this.Children where (action as IWebFormAction).Region == region select action;

            string tableClass;
            // The region name "Left" picks the left container class. Every other region, including
            // Right, falls to the default.
            switch (region.ToString())
            {
                case (string)("Left"):
                    tableClass = "LanviRaTableActionsLeftContainer";
                    break;
                default:
                    tableClass = "K2BTableActionsRightContainer";
                    break;
            }

            if (splittedActionsList.Count() > 0)
            {
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(tableConstant), tableClass));
                sb.Append(WebLayoutHelper.BeginTableRow());
                foreach (IWebFormAction action in splittedActionsList)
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
        // The grid comes from the dummy grid if one is set, else from the parent when the parent
        // is a GridNode. An action is returned only while that grid's ShouldGenerateExport() is
        // true. The first ExportAction built is kept in _exportAction, so repeated calls, such as
        // the two in HasActionWithPosition, return the same instance.
        public IWebFormAction ExportAction()
        {
            GridNode gridNode = null;
            if (this._dummyActionsGridNode != null)
            {
                gridNode = this._dummyActionsGridNode;
            }
            else if (this.Parent != null && this.Parent is GridNode)
            {
                gridNode = this.Parent as GridNode;
            }

            if (gridNode != null && gridNode.ShouldGenerateExport())
            {
                if (_exportAction == null)
                {
                    _exportAction = new ExportAction(gridNode.ExportGenerator.ExportSpreadSheet, gridNode);
                }
                return _exportAction;
            }
            return null;

        }

        public bool HasActionWithPosition(string region)
        {
            // True when any ActionNode child has exactly this Position string, or when an export
            // action exists with that Position. Actions nested in combos are not checked.
            return ((this.Actions != null && this.Actions.Where(action => action.Position == region).Count() > 0) || (this.ExportAction() != null && this.ExportAction().Position == region));
        }

        // Collects the children that implement IWebFormAction and adds the standard actions with
        // Union, which drops any item already present. GetStandardActions is an iterator method,
        // so it returns a sequence even when that sequence is empty.
        public IEnumerable<IWebFormAction> GetAllIWebFormActions()
        {
            if (this.GetStandardActions() != null)
            {
                return this.Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>().Union<IWebFormAction>(this.GetStandardActions());
            }
            return this.Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>();
        }

        // Position is matched by exact, case-sensitive string equality.
        public IEnumerable<IWebFormAction> GetActionsWithPosition(string position)
        {
            return GetAllIWebFormActions().Where(c => c.Position == position);
        }

        // Yields at most one item, the export action, and only when ExportAction() returns one.
        public IEnumerable<IWebFormAction> GetStandardActions()
        {
            if (this.ExportAction() != null)
            {
                yield return this.ExportAction();
            }
        }

        // Orphans are actions whose Position is not one of the layout's AvailableActionsRegions,
        // so no region-specific rendering would place them.
        public IEnumerable<IWebFormAction> GetOrphanActions(LayoutObject layoutObject)
        {
            return GetAllIWebFormActions().Where<IWebFormAction>(c => !layoutObject.AvailableActionsRegions.Contains(c.Position));
        }
        // Renders one table row holding every action at the given position, each in a cell with
        // the given class. For the "Grid-Associated (Left)" position, orphan actions are appended
        // after the positioned ones so they still appear somewhere. Returns null, not an empty
        // string, when nothing matches.
        public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, string actionTableClass,string cellClass, LayoutObject layoutObject)
    {
        IEnumerable<IWebFormAction> splittedActions = GetActionsWithPosition(position);
        
        if (position == "Grid-Associated (Left)")
        {
            splittedActions = splittedActions.Concat(GetOrphanActions(layoutObject));
        }
       
        if (splittedActions.Any<IWebFormAction>())
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(WebLayoutHelper.BeginTable(controlName, actionTableClass));
            sb.Append(WebLayoutHelper.BeginTableRow());
            foreach (IWebFormAction action in splittedActions)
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

        #endregion

        #region IWebFormGenerator
        // Under Default, builds a one-row table with the left-region actions in the first cell and
        // the right-region actions in a right-aligned second cell. Actions in other regions are
        // skipped. Under gxui it emits only the toolbar tag, and any other render value yields an
        // empty string. Every child must implement both IWebFormAction and IWebFormGenerator,
        // because the foreach casts each child to the first and the body then uses the second.
        public string GetWebForm(WebFormPart webFormPart)
        {
            
            StringBuilder sb = new StringBuilder();

            // Reads the property once, so both branch tests use the same value.
            RenderEnum _render = this.Render;

            if (_render == RenderEnum.Default)
            {
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));

                sb.Append("<TR>");

                sb.Append("<TD>");
                foreach (IWebFormAction action in this.Children)
                {
                    if (action.Region == Region_Enum.Left)
                    {
                        sb.Append((action as IWebFormGenerator).GetWebForm(webFormPart));
                    }
                }
                sb.Append("</TD>");

                sb.Append("<TD align=\"right\">");
                foreach (IWebFormAction action in this.Children)
                {
                    if (action.Region == Region_Enum.Right)
                    {
                        sb.Append((action as IWebFormGenerator).GetWebForm(webFormPart));
                    }
                }
                sb.Append("</TD>");

                sb.Append("</TR>");

                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());

            }
            else if (_render == RenderEnum.gxui)
            {
                sb.AppendFormat("<gxgxui.Toolbar {0} />", getGxUIToolbarPropertiesString());
            }

            return sb.ToString();
        }

        // Produces the toolbar's attribute list: the control name, Data bound to the
        // ToolbarOptions variable, and full width. "&amp;" is the XML-escaped ampersand that
        // prefixes the variable name. Each attribute ends with a space so the list can be dropped
        // straight into the tag.
        private string getGxUIToolbarPropertiesString()
        {
            StringBuilder sb = new StringBuilder();


            sb.AppendFormat("ControlName=\"{0}\" ", GetControlNameFromId("ActionsToolbar"));
            sb.AppendFormat("Data=\"&amp;{0}\" ", GetVariableNameFromId("ToolbarOptions"));
            sb.Append("Width=\"100%\" ");

            return sb.ToString();
        }

        #endregion

        // Finds the slot whose InternalName equals LayoutSlotName; the match must be a
        // LayoutDefinitionActionsNode or the cast throws. Only when ActionNode children exist, it
        // parses the abstract form and takes the root element's InnerXml, so the outer responsive
        // table element is dropped. Each node matched by the slot's XPath gets that content, plus
        // the responsive table's control name as its id, which keeps the container's name in the
        // result.
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            string html = null;
            LayoutDefinitionActionsNode ln = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

            if (this.GetChildrenByType<ActionNode>().Any())
            {
                WebFormPart wp = this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>();
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(this.GetAbstractWebForm(wp));
                html = doc.DocumentElement.InnerXml;
                foreach (XmlNode td in xml.SelectNodes(ln.AttributesTableXpathSearchExpression))
                {
                    WebLayoutHelper.SetProperty(td, "id", GetControlNameFromId("ActionsContainerResponsiveTable"));
                    td.InnerXml = html;
                }
            }
        }


        // Mirrors ApplyTransformation but for the HTML form. It parses GetWebForm output instead
        // of the abstract form, uses the slot's HTML XPath, and sets "controlName" instead of
        // "id".
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            string html = null;
            LayoutDefinitionActionsNode ln = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

            if (this.GetChildrenByType<ActionNode>().Any())
            {
                WebFormPart wp = this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>();
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(this.GetWebForm(wp));
                html = doc.DocumentElement.InnerXml;
                foreach (XmlNode td in htmlForm.SelectNodes(ln.AttributesTableHTMLXpathSearchExpression))
                {
                    WebLayoutHelper.SetProperty(td, "controlName", GetControlNameFromId("ActionsContainerResponsiveTable"));
                    td.InnerXml = html;
                }
            }
        }


        // Maps the slot's AttributesTable control name to this node's responsive table name, so
        // renaming redirects references to the layout table onto this container. The indexer
        // overwrites an earlier entry for the same key.
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionActionsNode ln = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            controlNameMap[ln.GetControlNameFromId("AttributesTable")] = GetControlNameFromId("ActionsContainerResponsiveTable");

        }
        #region Code Generation

        // Appends one toolbar item for an action to sbLoadUserControlSDT, and any security loading
        // code to securityChecksb. When the action yields security code, the item's lines are
        // wrapped in an IsAuthorized check and the index goes up by one. For example, starting at
        // 3, a secured action checks item 3 and returns 4, while an unsecured action returns 3.
        // The action must be a BaseStandaloneAction, because it is cast for its Type.
        private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, string tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter) 
        {
            string actionSecurityLoadCode = ac.GenerateSecuritySDTLoadCode("");
            
            bool checkSecurity = actionSecurityLoadCode != null;
            nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;

            if (checkSecurity)
            {
                securityChecksb.AppendFormat("//Check action security before loading\n");
                securityChecksb.AppendFormat("{0}\n", actionSecurityLoadCode);
                // The checked item number counts the secured actions so far, starting from the
                // caller's index. The n-th secured action therefore reads item n of the root's
                // ActivityList.
                sbLoadUserControlSDT.AppendFormat("If &{0}.Item({1}).IsAuthorized\n", ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore);
                nextSecurityActivityIndexAfter = nextSecurityActivityIndexAfter + 1;
                tabs = tabs + "\t";
            }
            // The item's Id is set to the action's InternalName. GenerateExecuteActionCode
            // compares ButtonPressedId against that same name, so the two must stay the same.
            sbLoadUserControlSDT.AppendFormat("{1}&{0} = new()\n", GetVariableNameFromId("ToolbarOption"), tabs);
            sbLoadUserControlSDT.AppendFormat("{2}&{0}.Id = !\"{1}\"\n", GetVariableNameFromId("ToolbarOption"), ac.InternalName, tabs);
            sbLoadUserControlSDT.AppendFormat("{2}&{0}.Text = \"{1}\"\n", GetVariableNameFromId("ToolbarOption"), ac.Caption, tabs);
            sbLoadUserControlSDT.AppendFormat("{1}&{0}.Type = gxuiToolbarItemTypes.Button\n", GetVariableNameFromId("ToolbarOption"), tabs);
            if ((ac as BaseStandaloneAction).Type == ActionTypeEnum.Image)
            {
                sbLoadUserControlSDT.AppendFormat("{2}&{0}.Icon = {1}.Link()\n", GetVariableNameFromId("ToolbarOption"), ac.Image.GetName(this.FormDesignerPart.Model), tabs);
            }
            // true adds the item straight to the toolbar's Buttons. false adds it to the current
            // MenuOption's Items, for actions inside a combo.
            if (addToMainMenu)
            {
                sbLoadUserControlSDT.AppendFormat("{2}&{1}.Buttons.Add(&{0})\n", GetVariableNameFromId("ToolbarOption"), GetVariableNameFromId("ToolbarOptions"), tabs);
            }
            else
            {
                sbLoadUserControlSDT.AppendFormat("{2}&{1}.Items.Add(&{0})\n", GetVariableNameFromId("ToolbarOption"), GetVariableNameFromId("MenuOption"), tabs);
            }
            // Tested on the same flag as the If above, so every opened If is closed exactly once.
            if (checkSecurity)
            {
                sbLoadUserControlSDT.AppendFormat("EndIf\n");
            }
        }

        // Emitted only under gxui, and null otherwise. There is one Case per Action element found
        // by ".//Action", a descendant search, so actions inside combos are dispatched too. Each
        // Case compares the toolbar's ButtonPressedId with the action's InternalName and inlines
        // the action's main method body.
        [BaseDesignerNodeMethodImplementer("ExecuteAction")]
        public string GenerateExecuteActionCode()
        {
            StringBuilder sb=null;

            if (Render == RenderEnum.gxui)
            {
                sb = new StringBuilder();
                sb.AppendFormat("Do Case\n");
                foreach (ActionNode ac in SelectElements(".//Action"))
                {
                    sb.AppendFormat("Case {0}.ButtonPressedId = \"{1}\"\n", GetControlNameFromId("ActionsToolbar"), ac.InternalName);
                    sb.Append(ac.GenerateMainMethodContentForAction());
                    sb.AppendLine();
                }
                sb.AppendFormat("Endcase\n");
                return sb.ToString();
            }
            return null;
        }

        // Returns null only under Default render. It keeps two buffers, security loading code and
        // toolbar building code, and joins them with the security code first, so permissions are
        // loaded before the If checks read them. The index starts at 1 and runs through direct
        // actions and then combo actions without restarting. For example, two secured buttons take
        // 1 and 2, a secured combo item takes 3, and the final value of 4 triggers the
        // authorization call.
        [BaseDesignerNodeMethodImplementer("LoadOptions")]
        public string GenerateLoadOptionsCode()
        {
            StringBuilder sb;
            StringBuilder sbLoadUserControlSDT;

            if (Render != RenderEnum.Default)
            {
                sb = new StringBuilder();
                sbLoadUserControlSDT = new StringBuilder();
                int securityActivityIndex = 1;
                int nextSecurityActivityIndex;

                // Starts a fresh options collection so that each run of the event rebuilds the
                // toolbar.
                sbLoadUserControlSDT.AppendFormat("&{0} = new()\n", GetVariableNameFromId("ToolbarOptions"));

                //	Se agregan los toolbarbuttons al toolbar
                foreach (ActionNode o in this.GetChildrenByType<ActionNode>())
                {
                    addActionToLoadEvent(o, sb, sbLoadUserControlSDT, "", securityActivityIndex, true, out nextSecurityActivityIndex);
                    securityActivityIndex = nextSecurityActivityIndex;
                } // for each ac

                // Each combo becomes a Menu item in the shared MenuOption variable, which is reset
                // with new() for every combo. Its child actions go into Items. The menu is added
                // to the toolbar only when at least one item was added, so a combo whose actions
                // are all unauthorized or absent disappears.
                foreach (ComboNode c in this.GetChildrenByType<ComboNode>())
                {
                    sbLoadUserControlSDT.AppendFormat("&{0} = new()\n", GetVariableNameFromId("MenuOption"));
                    sbLoadUserControlSDT.AppendFormat("&{0}.Id = !\"{1}\"\n", GetVariableNameFromId("MenuOption"), c.InternalName);
                    sbLoadUserControlSDT.AppendFormat("&{0}.Text = \"{1}\"\n", GetVariableNameFromId("MenuOption"), c.Caption);
                    sbLoadUserControlSDT.AppendFormat("&{0}.Type = gxuiToolbarItemTypes.Menu\n", GetVariableNameFromId("MenuOption"));
                    foreach (ActionNode ac in c.GetChildrenByType<ActionNode>())
                    {
                        addActionToLoadEvent(ac, sb, sbLoadUserControlSDT, "", securityActivityIndex, false, out nextSecurityActivityIndex);
                        securityActivityIndex = nextSecurityActivityIndex;
                    }
                    sbLoadUserControlSDT.AppendFormat("If &{0}.Items.Count>0\n", GetVariableNameFromId("MenuOption"));
                    sbLoadUserControlSDT.AppendFormat("&{1}.Buttons.Add(&{0})\n", GetVariableNameFromId("MenuOption"), GetVariableNameFromId("ToolbarOptions"));
                    sbLoadUserControlSDT.AppendFormat("EndIf\n");
                } // for each combo

                // Greater than 1 means at least one action emitted security code, so the
                // authorization list call is needed only then.
                if (securityActivityIndex > 1)
                {
                    sb.AppendFormat("K2BIsAuthorizedActivityList.Call(&{0})\n", ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"));
                }
                sb.AppendLine(sbLoadUserControlSDT.ToString());
                return sb.ToString();
            }
            return null;
        }
        #endregion 
        #region IMethodsGenerator

        // None of the declared methods take generated parameters.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // Parameters the user typed on the generated methods are not kept.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }
        #endregion

        #region IActionsNodeGenerator properties

        // True for any non-Default render, where LoadOptions sets up the items, or when the node
        // sits inside a BaseGridNode.
        public bool HandlesActionInitialization
        {
            get { return (this.Render != RenderEnum.Default) || (this.Parent is BaseGridNode); }
        }

        // Non-Default renders handle invocation here through the toolbar's ButtonPressed dispatch.
        public bool HandlesActionInvocation
        {
            get { return (this.Render != RenderEnum.Default); }
        }

        #endregion

       
        #region IWebFormActionGenerator methods
        // Under gxui the security checks are already emitted inside LoadOptions. This override
        // therefore returns empty code, leaves the index unchanged and reports false. Other render
        // modes use the base behaviour.
        public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            if (this.Render != RenderEnum.gxui)
                return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);

            //If toolbar is generating thre sdt then we don't add there
            checkPermission = string.Empty;
            afterIndex = beforeIndex;
            loadSDT = string.Empty;
            return false;
        }

        #endregion

        #region IWebFormGenerator methods

        // Under gxui, image rendering is reported as always on.
        public bool AlwaysRendersImages
        {
            get
            {
                return (this.Render == RenderEnum.gxui );
            }
        }

        // Under gxui, tooltip rendering is reported as always on.
        public bool AlwaysRendersTooltips
        {
            get
            {
                return (this.Render == RenderEnum.gxui );
            }
        }
    #endregion


        #region IDynamic Layout methods
        // Returns the slot's DefaultButtonClass only when the parent is a LayoutContentNode,
        // LayoutSlotName is non-empty, and a LayoutDefinitionActionsNode with that InternalName
        // exists. Otherwise it returns null. Unlike the ApplyTransformation lookup, it filters by
        // type, so a child of another type with the same name is ignored.
        internal ClassType GetLayoutDefinedButtonClassValue()
        {
            if (this.Parent is LayoutContentNode)
            {
                // Only collect default value if this action node is part of a dynamic consolidated layout
                if (!String.IsNullOrEmpty(LayoutSlotName))
                {
                    LayoutDefinitionActionsNode layoutDefinitionActions = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => (c is LayoutDefinitionActionsNode && ((LayoutDefinitionActionsNode)c).InternalName == LayoutSlotName)) as LayoutDefinitionActionsNode;
                    if (layoutDefinitionActions != null)
                        return layoutDefinitionActions.DefaultButtonClass;
                }
            }
            return null;
        }

        // Same lookup as GetLayoutDefinedButtonClassValue, returning the slot's DefaultImageClass.
        internal ClassType GetLayoutDefinedImageClassValue()
        {
            if (this.Parent is LayoutContentNode)
            {
                // Only collect default value if this action node is part of a dynamic consolidated layout
                if (!String.IsNullOrEmpty(LayoutSlotName))
                {
                    LayoutDefinitionActionsNode layoutDefinitionActions = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => (c is LayoutDefinitionActionsNode && ((LayoutDefinitionActionsNode)c).InternalName == LayoutSlotName)) as LayoutDefinitionActionsNode;
                    if (layoutDefinitionActions != null)
                        return layoutDefinitionActions.DefaultImageClass;
                }
            }
            return null;
        }

        // Same lookup, returning the slot's DefaultTextClass.
        internal ClassType GetLayoutDefinedTextClassValue()
        {
            if (this.Parent is LayoutContentNode)
            {
                // Only collect default value if this action node is part of a dynamic consolidated layout  
                if (!String.IsNullOrEmpty(LayoutSlotName))
                {
                    LayoutDefinitionActionsNode layoutDefinitionActions = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => (c is LayoutDefinitionActionsNode && ((LayoutDefinitionActionsNode)c).InternalName == LayoutSlotName)) as LayoutDefinitionActionsNode;
                    if (layoutDefinitionActions != null)
                        return layoutDefinitionActions.DefaultTextClass;
                }
            }
            return null;
        }


        // Same lookup, returning the slot's DefaultType as an object; the result is null whenever
        // no slot matches.
        internal object GetDefaultActionType()
        {
            if (this.Parent is LayoutContentNode)
            {
                // Only collect default value if this action node is part of a dynamic consolidated layout  
                if (!String.IsNullOrEmpty(LayoutSlotName))
                {
                    LayoutDefinitionActionsNode layoutDefinitionActions = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => (c is LayoutDefinitionActionsNode && ((LayoutDefinitionActionsNode)c).InternalName == LayoutSlotName)) as LayoutDefinitionActionsNode;
                    if (layoutDefinitionActions != null)
                        return layoutDefinitionActions.DefaultType;
                }
            }
            return null;
        }
        #endregion

        #region Help utilities
        // Returns a fixed id that no node state changes.
        public override int GetHelpPageId()
        {
            return 19921;
        }
        #endregion
    }


    }

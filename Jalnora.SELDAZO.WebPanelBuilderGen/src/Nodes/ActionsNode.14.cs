/*
 * Turns an action container's child action nodes into web form markup and generated event code for
 * a web panel. The Render property picks the output style. With gxui, a toolbar user control is
 * bound to SDT variables: Initialize triggers a generated LoadOptions event that fills them, and a
 * generated ExecuteAction Case block dispatches the pressed button. With Default, plain tables are
 * emitted with left and right action regions. The abstract web form path builds a responsive
 * table, and the ApplyTransformation methods parse that markup and inject it into the layout slot
 * found through LayoutSlotName. Secured actions each take one index into the root's ActivityList,
 * and the authorization call is emitted only when at least one was taken.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using Jalnora.Architecture.Common.Collections;
    using Jalnora.Architecture.Common.Objects;
    using Jalnora.Common.Properties;
    using Jalnora.Genexus.Common;
    using Jalnora.Genexus.Common.Objects;
    using Jalnora.Genexus.Common.Parts;
    using Jalnora.Genexus.Common.Types;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.Common.Enums;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Types;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
    using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
    using LanviRa.Resources;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Text;
    using System.Xml;

    [NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(Icons), InternalNameVisible = false)]
    [ControlDef("ActionsContainerTableLeft", ControlType_Enum.Table, ControlVisibilityType_Enum.Dynamic, "ActionsContainerTableLeft_{InternalName}", true)]
    [ControlDef("ActionsContainerTableRight", ControlType_Enum.Table, ControlVisibilityType_Enum.Dynamic, "ActionsContainerTableRight_{InternalName}", true)]
    [ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Dynamic, "ResponsiveTable_ContainerNode_{InternalName}", true)]
    [ControlDef("ActionsToolbar", ControlType_Enum.Table, ControlVisibilityType_Enum.Dynamic, "{InternalName}_Toolbar", false)]
    [VariableDef("ToolbarOptions", VariableVisibilityType_Enum.None, "{InternalName}_ToolbarOptions", true)]
    [VariableDef("ToolbarOption", VariableVisibilityType_Enum.None, "{InternalName}_ToolbarOption", true)]
    [VariableDef("MenuOption", VariableVisibilityType_Enum.None, "{InternalName}_ToolbarMenu", true)]
    [MethodDef("LoadOptions", MethodType_Enum.Event, MethodVisibilityType_Enum.Dynamic, "'E_LoadOptions({InternalName})'", true)]
    [MethodDef("ExecuteAction", MethodType_Enum.Control, MethodVisibilityType_Enum.Dynamic, "{InternalName}_Toolbar.ButtonPressed", true)]
    public partial class ActionsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IInitialize, INodeIsVisibleProperty, IDynamicLayoutContentNode
    {
        // Lazily caches Parent cast to GridNode. If Parent is not a GridNode, the cache stays null
        // and the cast is retried on every get. A non-null cached value is kept even if Parent
        // changes later, unless the setter replaces it.
        internal GridNode ParentGridNode
        {
            get
            {
                if (_parentGridNode == null && Parent != null)
                {
                    _parentGridNode = Parent as GridNode;
                }

                return _parentGridNode;
            }

            set
            {
                _parentGridNode = value;
            }
        }

        // Re-queried through GetChildrenByType on every access, so nothing is cached. Group nodes
        // are read separately in GenerateLoadOptionsCode.
        public IEnumerable<ActionNode> Actions
        {
            get
            {
                return this.GetChildrenByType<ActionNode>();
            }
        }

        // Stored in the node's property bag. Chooses between gxui toolbar output and Default table
        // output in GetWebForm, Initialize, GetVariables, the two generated events and the
        // capability properties below. Its designer visibility is decided by IsVisibleProperty.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [Category("Appearance")]
        [DefaultValue("Default")]
        public RenderEnum Render 
        { 
            get
            { 
                return GetPropertyValue<RenderEnum>("Render");                
            }

            set
            {
                this.SetPropertyValue("Render", value);
            } 
        }

        // Must match the InternalName of a LayoutDefinitionActionsNode among the layout's UI
        // element children. The transformation methods and the class lookups find their slot
        // through it, and an empty value makes the lookups return null.
        [NodePropertyDefinition]
        [ReadOnly(true)]
        [DefaultValue("")]
        public string LayoutSlotName
        { 
            get
            { 
                return GetPropertyValue<string>("LayoutSlotName");                
            }

            set
            {
                this.SetPropertyValue("LayoutSlotName", value);
            } 
        }

        // Render is shown only when the root web form's generator is not Html. Any other property
        // name throws, so a new property given this resolver needs its own branch here.
        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if(propertyName == "Render")
            {
                // Assumes the root element is a WebFormNode; any other root leaves the variable
                // null and the next line throws.
                WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;

                return webFormNode.WebFormGenerator != WebFormGenerators_Enum.Html;
            }

            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
        }

        // Only the Start event with gxui render produces code: a Do call to the LoadOptions event,
        // so the toolbar data is loaded when the panel starts. Every other event or render returns
        // an empty string.
        string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            StringBuilder sb = new StringBuilder();

            if (event_type == Event_Type.Start)
            {
                if (Render == RenderEnum.gxui)
                {
                    sb.AppendLine("Do " + this.GetEventNameFromId("LoadOptions"));
                }
            }

            return sb.ToString();
        }        

        // A lazy iterator that yields three variables for gxui render and nothing otherwise. The
        // second FormVariable argument is the VariableDef id, which maps to names such as
        // {InternalName}_ToolbarMenu for MenuOption. MenuOption and ToolbarOption are single
        // toolbar items, while ToolbarOptions holds the whole toolbar that the control's Data
        // attribute binds to.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varPart)
        {
            if (Render == RenderEnum.gxui)
            {
                WebPanel webPanel = varPart.KBObject as WebPanel;

                // A new Variable is built for each yield so each FormVariable gets its own
                // instance with its own parsed type.
                Variable variable = new Variable(webPanel.Variables);
                DataType.ParseInto(webPanel.Model, "gxuiToolbarItem", variable);
                yield return new FormVariable(variable, "MenuOption");

                variable = new Variable(webPanel.Variables);
                DataType.ParseInto(webPanel.Model, "gxuiToolbar", variable);
                yield return new FormVariable(variable, "ToolbarOptions");

                variable = new Variable(webPanel.Variables);
                DataType.ParseInto(webPanel.Model, "gxuiToolbarItem", variable);
                yield return new FormVariable(variable, "ToolbarOption");
            }
        }
        
        // Returns an empty string when there are no children. Otherwise it emits a full-width
        // responsive table with one row holding a left-region cell and then a right-region cell.
        // ApplyTransformation loads this result as an XML document, so it must stay a single root
        // element.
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

        // Assumes every child implements IWebFormAction, because the filter reads Region through
        // an as-cast. Each region gets its own named inner table with one cell per action, in
        // child order.
        private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
        {
            IEnumerable<BaseDesignerNode> actionsByRegion = Children.Where(action => (action as IWebFormAction).Region == region);
            
            String containerName;
            if (region == Region_Enum.Left)
            {
                containerName = "LanviRaTableActionsLeftContainer";
            }
            else
            {
                containerName = "SELDAZOTableActionsRightContainer";
            }

            // An empty region emits no cell at all. A container with only right-side actions
            // therefore produces a row with a single cell.
            if (actionsByRegion.Count() > 0)
            {
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId(tableConstant), containerName));
                sb.Append(WebLayoutHelper.BeginTableRow());
                foreach (IWebFormAction item in actionsByRegion.OfType<IWebFormAction>())
                {
                    sb.Append(WebLayoutHelper.BeginTableCell(null, "LanviRaTableCell_ActionContainer"));
                    sb.Append(item.GetAbstractWebForm(webFormPart));
                    sb.Append(WebLayoutHelper.EndTableCell());
                }
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());
                sb.Append(WebLayoutHelper.EndTableCell());
            }
        }
        
        // Matches Position by exact string comparison and only looks at ActionNode children, not
        // at the parent grid's export actions.
        public bool HasActionWithPosition(string region)
        {
            if (this.Actions != null)
            {
                return this.Actions.FirstOrDefault(action => action.Position == region) != null;
            }
            
            return false;
        }

        // Combines IWebFormAction children with the parent grid's enabled export actions. Union
        // drops duplicates by default equality. When there is no grid parent, only the children
        // are returned.
        public IEnumerable<IWebFormAction> GetAllIWebFormActions()
        {
            IEnumerable<IWebFormAction> actions = this.Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>();

            if (this.GetEnabledStandardActions() != null)
            {
                actions = actions.Union(this.GetEnabledStandardActions());
            }

            return actions;
        }
        
        // Exact string match on Position across both children and the grid's export actions.
        public IEnumerable<IWebFormAction> GetActionsWithPosition(string position)
        {
            return this.GetAllIWebFormActions().Where(c => c.Position == position);
        }

        // Returns null, not an empty sequence, when the node is not under a GridNode, so callers
        // must test for null. Otherwise it returns the export generators whose ShouldBeGenerated
        // is true.
        public IEnumerable<IWebFormAction> GetEnabledStandardActions()
        {
           if (this.ParentGridNode == null)
           {
               return null;
           }

          return this.ParentGridNode.ExportGenerators.List.Where(x => x.ShouldBeGenerated);
        }

        // Actions whose Position is not among the layout's available regions have no slot of their
        // own. The left grid-associated table picks them up.
        public IEnumerable<IWebFormAction> GetOrphanActions(Jalnora.SELDAZO.Common.LayoutObject layoutObject)
        {
            return this.GetAllIWebFormActions().Where(c => !layoutObject.AvailableActionsRegions.Contains(c.Position));
        }
        
        // Only actions with ShouldBeGenerated are taken for the position. For the "Grid-Associated
        // (Left)" position, orphans are appended as they come from GetOrphanActions. Example: two
        // actions at that position plus one action at a position the layout does not offer give a
        // table with three cells. Returns null when nothing qualifies, so callers can skip the
        // table entirely.
        public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, Jalnora.SELDAZO.Common.LayoutObject layoutObject)
        {
            IEnumerable<IWebFormAction> actions = this.GetActionsWithPosition(position).Where(x => x.ShouldBeGenerated);

            if (position == "Grid-Associated (Left)")
            {
                actions = actions.Concat(this.GetOrphanActions(layoutObject));
            }

            if (!actions.Any())
            {
                return null;
            }

            StringBuilder sb = new StringBuilder();
            sb.Append(WebLayoutHelper.BeginTable(controlName, actionTableClass));
            sb.Append(WebLayoutHelper.BeginTableRow());
            foreach (var action in actions)
            {
                sb.Append(WebLayoutHelper.BeginTableCell(null, cellClass));
                sb.Append(action.GetAbstractWebForm(webFormPart));
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());

            return sb.ToString();
        }

        // For gxui render it emits one self-closing Toolbar user control tag. For Default render
        // it emits a two-cell table: left-region actions go in the first cell, and right-region
        // actions in a right-aligned second cell. Each foreach casts every child to
        // IWebFormAction. Any other Render value yields an empty string.
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            
            if (this.Render == RenderEnum.gxui)
            {
                sb.AppendFormat("<gxgxui.Toolbar {0} />", this.getGxUIToolbarPropertiesString());
            }
            else if (this.Render == RenderEnum.Default)
            {
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));
                sb.Append("<TR>");
                sb.Append("<TD>");

                foreach (IWebFormAction action in this.Children)
                {
                    if (action.Region != Region_Enum.Left)
                    {
                        continue;
                    }

                    sb.Append(action.GetWebForm(webFormPart));
                }

                sb.Append("</TD>");
                sb.Append("<TD align=\"right\">");

                foreach (IWebFormAction action in this.Children)
                {
                    if (action.Region != Region_Enum.Right)
                    {
                        continue;
                    }

                    sb.Append(action.GetWebForm(webFormPart));
                }

                sb.Append("</TD>");
                sb.Append("</TR>");
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
            }

            return sb.ToString();
        }

        // The control name comes from the ActionsToolbar ControlDef, so it is
        // {InternalName}_Toolbar. That same name is used in the ExecuteAction dispatch. Each
        // attribute ends with a space so the pieces concatenate into a valid attribute list.
        private string getGxUIToolbarPropertiesString()
        {
            StringBuilder toolbarSB = new StringBuilder();
            toolbarSB.Append(string.Format("ControlName=\"{0}\" ", this.GetControlNameFromId("ActionsToolbar")));
            // Data is bound to the ToolbarOptions variable. &amp; encodes the GeneXus variable
            // prefix & so the markup remains valid XML.
            toolbarSB.AppendFormat("Data=\"&amp;{0}\" ", this.GetVariableNameFromId("ToolbarOptions"));
            toolbarSB.Append("Width=\"100%\" ");
            return toolbarSB.ToString();
        }

        // Runs only when at least one ActionNode child exists. The abstract form is parsed and the
        // inner XML of its root responsive table (its row) is copied into each matched slot
        // element. Each slot element is then renamed with the responsive table's control name, so
        // the slot element itself becomes the container table.
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (this.GetChildrenByType<ActionNode>().Any())
            {
                XmlDocument webFormDocument = new XmlDocument();
                webFormDocument.LoadXml(this.GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
                string webFormInnerXml = webFormDocument.DocumentElement.InnerXml;

                // Assumes a slot whose InternalName equals LayoutSlotName exists; if none does,
                // the next statement throws on the null node.
                LayoutDefinitionActionsNode actionsLayoutNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

                IEnumerable attributesTableXmlNodes = xml.SelectNodes(actionsLayoutNode.AttributesTableXpathSearchExpression);
                // Every node matched by the slot's XPath is overwritten, so several matches each
                // receive the same content and the same id.
                if (attributesTableXmlNodes != null)
                {
                    foreach (XmlNode attributesTableXmlNode in attributesTableXmlNodes)
                    {
                        WebLayoutHelper.SetProperty(attributesTableXmlNode, "id", GetControlNameFromId("ActionsContainerResponsiveTable"));
                        attributesTableXmlNode.InnerXml = webFormInnerXml;
                    }
                }
            }
        }

        // HTML counterpart of ApplyTransformation. It parses GetWebForm instead of the abstract
        // form, uses the slot's HTML XPath, and sets controlName instead of id. The slot receives
        // the inner XML of the outer element of GetWebForm's output.
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (this.GetChildrenByType<ActionNode>().Any())
            {
                XmlDocument webFormDocument = new XmlDocument();
                webFormDocument.LoadXml(this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
                string webFormInnerXml = webFormDocument.DocumentElement.InnerXml;

                LayoutDefinitionActionsNode actionsLayoutNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

                IEnumerable attributesTableXmlNodes = htmlForm.SelectNodes(actionsLayoutNode.AttributesTableHTMLXpathSearchExpression);
                if (attributesTableXmlNodes != null)
                {
                    foreach (XmlNode attributesTableXmlNode in attributesTableXmlNodes)
                    {
                        WebLayoutHelper.SetProperty(attributesTableXmlNode, "controlName", GetControlNameFromId("ActionsContainerResponsiveTable"));
                        attributesTableXmlNode.InnerXml = webFormInnerXml;
                    }
                }
            }
        }

        // Maps the layout slot's AttributesTable control name to this node's responsive table
        // name, matching the renaming done in ApplyTransformation. The indexer overwrites any
        // earlier entry, the other two maps are left untouched, and a matching slot must exist.
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<String, String> controlNameMap, Dictionary<String, String> variableNameMap, Dictionary<String, String> varAsControlNameMap)
        {
            LayoutDefinitionActionsNode actionsLayoutNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            controlNameMap[actionsLayoutNode.GetControlNameFromId("AttributesTable")] = this.GetControlNameFromId("ActionsContainerResponsiveTable");
        }

        // Writes security check code into securityChecksb, which becomes the head of the
        // LoadOptions event, and toolbar item lines into sbLoadUserControlSDT. A secured action
        // gets its item lines wrapped in an If on ActivityList.Item(index).IsAuthorized and
        // advances the index by one. Example: index 1 in, secured action gives Item(1) and 2 out,
        // while an unsecured action returns 1. addToMainMenu puts the item straight on the toolbar
        // when true, or into the current group's MenuOption.Items when false.
        private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, String tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
        {
            // Add the necessary variables to set the Icons in the 'LoadOptions' Event
            string securityCheck = ac.GenerateSecuritySDTLoadCode();
            bool checkSecurity = securityCheck != null;

            // Defaults the out value to the input so unsecured actions take no ActivityList slot.
            nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;
            
            if (checkSecurity)
            {
                securityChecksb.AppendLine("//Check action security before loading");
                securityChecksb.Append(securityCheck);
                sbLoadUserControlSDT.AppendLine(string.Format("If &{0}.Item({1}).IsAuthorized", ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore));
                nextSecurityActivityIndexAfter = nextSecurityActivityIndexAfter + 1;
                tabs += "\t";
            }

            // A new item is created for each action. Its Id is the action's InternalName, which
            // GenerateExecuteActionCode compares with ButtonPressedId. Caption is inserted between
            // quotes as it stands.
            sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOption") + " = new()");
            sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOption") + ".Id = !\"" + ac.InternalName + "\"");
            sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOption") + ".Text = \"" + ac.Caption + "\"");
            sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOption") + ".Type = gxuiToolbarItemTypes.Button");

            // Only Image-type actions get an icon, set from the link of the image resolved in the
            // form's model.
            if (ac.Type == ActionTypeEnum.Image)
            {
                sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOption") + ".Icon = " + ac.Image.GetName(FormDesignerPart.Model) + ".Link()");
            }

            if (addToMainMenu)
            {
                sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOptions") + ".Buttons.Add(&" + GetVariableNameFromId("ToolbarOption") + ")");
            }
            else
            {
                sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("MenuOption") + ".Items.Add(&" + GetVariableNameFromId("ToolbarOption") + ")");
            }

            // Closes the If opened above only when that If was written, keeping the generated
            // blocks balanced.
            if (checkSecurity)
            {
                sbLoadUserControlSDT.AppendLine("EndIf");
            }
        }

        /// <summary>
        /// This method generates the code for the 'ExecuteAction' Method
        /// </summary>
        [BaseDesignerNodeMethodImplementerAttribute("ExecuteAction")]
        public string GenerateExecuteActionCode()
        {
            // For gxui render it builds one Do Case with a Case per action, comparing the
            // toolbar's ButtonPressedId with the action's InternalName. The ".//Action"
            // expression, read as XPath, selects descendant actions, so actions inside groups are
            // dispatched too. Default render returns null.
            if (this.Render == RenderEnum.gxui)
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("Do Case");

                foreach (ActionNode ac in base.SelectElements<ActionNode>(".//Action"))
                {
                    sb.AppendLine("Case " + this.GetControlNameFromId("ActionsToolbar") + ".ButtonPressedId = \"" + ac.InternalName + "\"");
                    sb.Append(ac.GenerateMainMethodContentForAction());
                    sb.AppendLine();
                }

                sb.AppendLine("Endcase");
                return sb.ToString();
            }
            else
            {
                return null;
            }
        }
        
        /// <summary>
        /// This method generates the code for the LoadOptions events
        /// </summary>
        [BaseDesignerNodeMethodImplementerAttribute("LoadOptions")]
        public string GenerateLoadOptionsCode()
        {
            // Returns null for Default render. The security checks and the authorization call are
            // collected in sb and placed before the toolbar-building code, so IsAuthorized is
            // filled before the generated If lines read it. Example: direct action A secured gets
            // Item(1). A group with B unsecured and C secured gives C Item(2). The final index is
            // 3, so the authorization call is emitted.
            if (this.Render == RenderEnum.Default)
            {
                return null;
            }

            StringBuilder sb = new StringBuilder();
            StringBuilder sbLoadUserControlSDT = new StringBuilder();
            IEnumerator<ActionNode> ienum;

            sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOptions") + " = new()");
            // Starts at 1 because the generated Item(n) calls use one-based positions.
            int nextSecurityActivityIndex = 1;

            // Menu actions generation
            foreach (ActionNode ac in GetChildrenByType<ActionNode>())
            {
                // Direct actions are added first, straight onto the toolbar, and share the running
                // index with the groups that follow.
                addActionToLoadEvent(ac, sb, sbLoadUserControlSDT, string.Empty, nextSecurityActivityIndex, true, out nextSecurityActivityIndex);
            }

            // MenuGroup actions generation
            foreach (ActionGroupNode menu in GetChildrenByType<ActionGroupNode>())
            {
                // Each group rebuilds MenuOption as a Menu-type item, and its actions are added to
                // MenuOption.Items instead of the toolbar.
                sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("MenuOption") + " = new()");
                sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("MenuOption") + ".Id = !\"" + menu.InternalName + "\"");
                sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("MenuOption") + ".Text = \"" + menu.Caption + "\"");
                sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("MenuOption") + ".Type = gxuiToolbarItemTypes.Menu");

                ienum = menu.GetChildrenByType<ActionNode>().GetEnumerator();

                // Menu actions generation

                String tabs = "";
                // The index returned for each action feeds the next one, so indexes stay unique
                // across groups.
                while (ienum.MoveNext())
                {
                    ActionNode ac = ienum.Current;

                    int nextSecurityActivityIndexAfter;
                    addActionToLoadEvent(ac, sb, sbLoadUserControlSDT, tabs, nextSecurityActivityIndex, false, out nextSecurityActivityIndexAfter);

                    nextSecurityActivityIndex = nextSecurityActivityIndexAfter;
                }

                // The menu is added only if its Items count is positive at run time. A group whose
                // actions were all filtered out by authorization therefore does not appear.
                sbLoadUserControlSDT.AppendLine("If &" + GetVariableNameFromId("MenuOption") + ".Items.Count>0");
                sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOptions") + ".Buttons.Add(&" + GetVariableNameFromId("MenuOption") + ")");
                sbLoadUserControlSDT.AppendLine("EndIf" + "\n");
            }

            // The authorization call is emitted only if some action took an ActivityList index.
            if (nextSecurityActivityIndex > 1)
            {
                sb.AppendLine("SELDAZOIsAuthorizedActivityList.Call(&" + ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList") + ")");
            }

            sb.AppendLine(sbLoadUserControlSDT.ToString());
            return sb.ToString();
        }
        
        // The generated methods take no parameters, and user-edited parameters are not kept.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }
                
        // True for non-Default render, or when the container sits under a BaseGridNode. Action
        // invocation is claimed only for non-Default render, where ExecuteAction dispatches the
        // buttons.
        public bool HandlesActionInitialization
        {
            get 
            { 
                return this.Render != RenderEnum.Default || this.Parent is BaseGridNode; 
            }
        }

        public bool HandlesActionInvocation
        {
            get 
            {
                return this.Render != RenderEnum.Default;
            }
        }

        // For gxui render this node emits no security code and keeps the index unchanged, because
        // each action's check is generated inside LoadOptions. Other renders defer to the base
        // implementation.
        public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            if (this.Render == RenderEnum.gxui)
            {
                loadSDT = string.Empty;
                checkPermission = string.Empty;
                afterIndex = beforeIndex;
                return false;
            }

            return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);
        }
        
        // Only the gxui toolbar renders images and tooltips regardless of other settings.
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

        // Returns null when there is no slot name, the parent is not a LayoutContentNode, or no
        // LayoutDefinitionActionsNode with that InternalName exists. Unlike the transformation
        // methods, the slot's type is checked before the cast. The image class, text class and
        // default type lookups below follow the same steps.
        internal ClassType GetLayoutDefinedButtonClassValue()
        {
            if (String.IsNullOrEmpty(this.LayoutSlotName) || !(this.Parent is LayoutContentNode))
            {
                return null;
            }

            LayoutDefinitionActionsNode actionsLayoutNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;

            if (actionsLayoutNode != null)
            {
                return actionsLayoutNode.DefaultButtonClass;
            }

            return null;
        }

        internal ClassType GetLayoutDefinedImageClassValue()
        {
            if (String.IsNullOrEmpty(this.LayoutSlotName) || !(this.Parent is LayoutContentNode))
            {
                return null;
            }

            LayoutDefinitionActionsNode actionsLayoutNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;

            if (actionsLayoutNode != null)
            {
                return actionsLayoutNode.DefaultImageClass;
            }

            return null;
        }

        internal ClassType GetLayoutDefinedTextClassValue()
        {
            if (String.IsNullOrEmpty(this.LayoutSlotName) || !(this.Parent is LayoutContentNode))
            {
                return null;
            }

            LayoutDefinitionActionsNode actionsLayoutNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;

            if (actionsLayoutNode != null)
            {
                return actionsLayoutNode.DefaultTextClass;
            }

            return null;
        }

        // Returned as object straight from the slot's DefaultType, so callers must cast it
        // themselves. It is null under the same three conditions as the class lookups.
        internal object GetDefaultActionType()
        {
            if (String.IsNullOrEmpty(this.LayoutSlotName) || !(this.Parent is LayoutContentNode))
            {
                return null;
            }

            LayoutDefinitionActionsNode actionsLayoutNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;

            if (actionsLayoutNode != null)
            {
                return actionsLayoutNode.DefaultType;
            }
            
            return null;
        }

        public override int GetHelpPageId()
        {
            return 19921;
        }
    }
}

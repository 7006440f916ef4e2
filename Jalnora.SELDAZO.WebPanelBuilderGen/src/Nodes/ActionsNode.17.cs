/*
 * Builds the form markup and the generated event code for a container of action nodes. The Render
 * property picks one of two paths. On the Default path, GetWebForm and GetAbstractWebForm lay out
 * the child actions in table cells split by region. On the gxui path, the markup is a single
 * toolbar element bound to a toolbar variable. GetVariables declares that variable and its
 * helpers, Initialize emits a call to the LoadOptions subroutine, GenerateLoadOptionsCode fills
 * the toolbar with buttons and menus behind authorization checks, and GenerateExecuteActionCode
 * dispatches the pressed button by its id. The ApplyTransformation methods and
 * AddControlsToTransformationMap put the generated markup and control names into the layout slot
 * named by LayoutSlotName.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Artech.GXplorer.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The ids declared in these attributes ('ActionsToolbar', 'ActionsContainerResponsiveTable',
    // 'ToolbarOptions', 'ToolbarOption', 'MenuOption', 'LoadOptions', ...) are the keys passed to
    // GetControlNameFromId, GetVariableNameFromId and GetEventNameFromId below. Renaming one means
    // changing the matching string literal in both places.
    [NodeDefinition(
        "Actions",
        false,
        "LanviRa.Resources.Icons, Actions",
        typeof(Icons),
        InternalNameVisible = false)]
    [ControlDef(
        "ActionsToolbar",
        ControlType_Enum.LayoutContainer,
        ControlVisibilityType_Enum.Program,
        "{InternalName}_Toolbar",
        false)]
    [ControlDef(
        "ActionsContainerTableRight",
        ControlType_Enum.LayoutContainer,
        ControlVisibilityType_Enum.Program,
        "ActionsContainerTableRight_{InternalName}",
        true)]
    [ControlDef(
        "ActionsContainerTableLeft",
        ControlType_Enum.LayoutContainer,
        ControlVisibilityType_Enum.Program,
        "ActionsContainerTableLeft_{InternalName}",
        true)]
    [ControlDef(
        "ActionsContainerResponsiveTable",
        ControlType_Enum.LayoutContainer,
        ControlVisibilityType_Enum.Program,
        "ResponsiveTable_ContainerNode_{InternalName}",
        true)]
    [VariableDef(
        "ToolbarOption",
        VariableVisibilityType_Enum.Local,
        "{InternalName}_ToolbarOption",
        true)]
    [VariableDef(
        "ToolbarOptions",
        VariableVisibilityType_Enum.Local,
        "{InternalName}_ToolbarOptions",
        true)]
    [VariableDef(
        "MenuOption",
        VariableVisibilityType_Enum.Local,
        "{InternalName}_ToolbarMenu",
        true)]
    [MethodDef(
        "ExecuteAction",
        MethodType_Enum.Event,
        MethodVisibilityType_Enum.Program,
        "{InternalName}_Toolbar.ButtonPressed",
        true)]
    [MethodDef(
        "LoadOptions",
        MethodType_Enum.Subroutine,
        MethodVisibilityType_Enum.Program,
        "'E_LoadOptions({InternalName})'",
        true)]
    public partial class ActionsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IInitialize, IBaseDesignerNode, INodeIsVisibleProperty, IDynamicLayoutContentNode
    {
        // Cache for the grid this node belongs to. It is filled lazily by the getter below or set
        // directly through the setter.
        private GridNode _parentGridNode = null;

        internal GridNode ParentGridNode 
        {
            // The cache is filled only when Parent is a GridNode. Otherwise null is returned and
            // the check runs again on the next read, so GetEnabledStandardActions treats the node
            // as having no grid.
            get
            {
                if (_parentGridNode == null)
                {
                    if (Parent is GridNode)
                    {
                        _parentGridNode = (GridNode)Parent;
                    }
                }
                return _parentGridNode;
            }
            set
            {
                _parentGridNode = value;
            }
        }

        // Enumerated again on every read. HasActionWithPosition relies on it, and it can be empty
        // but is not null.
        public IEnumerable<ActionNode> Actions { get { return GetChildrenByType<ActionNode>(); } }

        // Chooses the output path for the whole node: Default gives table markup, gxui gives a
        // toolbar control with generated load and execute code. Visibility in the property grid is
        // decided by IsVisibleProperty.
        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue("Default")]
        [BaseDesignerNodeVisibleResolver("")]
        public RenderEnum Render
        {
            get { return GetPropertyValue<RenderEnum>("Render"); }
            set { SetPropertyValue("Render", value); }
        }

        // Holds the InternalName of the LayoutDefinitionActionsNode slot this node fills. Every
        // layout lookup below matches on this string, so an empty value makes the class-default
        // getters return null.
        [NodePropertyDefinition]
        [DefaultValue("")]
        [ReadOnly(true)]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        // Only "Render" has a visibility rule here, and it is shown only when the root element is
        // a WebFormNode using the GeneXus_Class generator. Any other property name throws, so a
        // new property that uses this resolver needs its own branch.
        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "Render")
            {
                return FormDesignerPart.RootElement as WebFormNode != null && ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.GeneXus_Class;
            }

            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            System.Text.StringBuilder code = new StringBuilder();
            // Start and End events add nothing. For every other event type the gxui toolbar gets
            // its options loaded by a Do of the LoadOptions subroutine, which
            // GenerateLoadOptionsCode produces.
            switch (event_type)
            {
                case Event_Type.End:
                    break;
                case Event_Type.Start:
                    break;
                default:
                    if (Render == RenderEnum.gxui)
                    {
                        code.AppendLine("Do " + GetEventNameFromId("LoadOptions"));
                    }
                    break;
            }
            return code.ToString();
        }

        // Declares the three toolbar variables only when Render is gxui. ToolbarOptions holds the
        // whole toolbar, ToolbarOption is reused for each button and MenuOption is reused for each
        // group menu. Because this is an iterator, none of this runs until the result is
        // enumerated.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
        {
            if (Render == RenderEnum.gxui)
            {
                WebPanel webpanel = varParts.KBObject as WebPanel;

                Variable variable = new Variable(webpanel.Variables);
                DataType.ParseInto(webpanel.Model, "gxuiToolbar", variable);
                yield return new FormVariable(variable, "ToolbarOptions");

                variable = new Variable(webpanel.Variables);
                DataType.ParseInto(webpanel.Model, "gxuiToolbarItem", variable);
                yield return new FormVariable(variable, "ToolbarOption");

                variable = new Variable(webpanel.Variables);
                DataType.ParseInto(webpanel.Model, "gxuiToolbarItem", variable);
                yield return new FormVariable(variable, "MenuOption");
            }
        }

        // Produces nothing when there are no children. Otherwise it emits one responsive table
        // with a single row: the Left region cell first, then the Right region cell.
        // ApplyTransformation later drops this outer table and keeps only its content.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            if (Children.Count() > 0)
            {
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("ActionsContainerResponsiveTable"), "LanviRaTable_FullWidth"));

                //table-row
                sb.Append(WebLayoutHelper.BeginTableRow());

                AddActionsByRegion("ActionsContainerTableLeft", ref sb, webFormPart, Region_Enum.Left);

                AddActionsByRegion("ActionsContainerTableRight", ref sb, webFormPart, Region_Enum.Right);

                // end table-row
                sb.Append(WebLayoutHelper.EndTableRow());

                sb.Append(WebLayoutHelper.EndTable());
            }

            return sb.ToString();
        }

        private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
        {
            // Each child is read as an IWebFormAction to get its Region. Any region other than
            // Left gets the right-hand container class from the switch below.
            IEnumerable<BaseDesignerNode> regionActions = Children.Where(action => (action as IWebFormAction).Region == region);

            string cellClass;
            switch (region)
            {
                case Region_Enum.Left:
                    cellClass = "LanviRaTableActionsLeftContainer";
                    break;
                default:
                    cellClass = "K2BTableActionsRightContainer";
                    break;
            }

            // A region with no actions emits no cell at all, so the row can hold one cell or none.
            // For example, with only right-side actions the row has a single right-hand cell.
            if (regionActions.Count() > 0)
            {
                sb.Append(WebLayoutHelper.BeginTableCell());

                sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId(tableConstant), cellClass));

                //table-row
                sb.Append(WebLayoutHelper.BeginTableRow());

                //web form actions
                foreach (IWebFormAction action in regionActions)
                {
                    sb.Append(WebLayoutHelper.BeginTableCell(null, "LanviRaTableCell_ActionContainer"));
                    //add action code
                    sb.Append(action.GetAbstractWebForm(webFormPart));
                    //table cell end
                    sb.Append(WebLayoutHelper.EndTableCell());

                }

                // end table-row
                sb.Append(WebLayoutHelper.EndTableRow());

                // end table
                sb.Append(WebLayoutHelper.EndTable());

                sb.Append(WebLayoutHelper.EndTableCell());
            }
        }

        // Compares the Position string of the direct ActionNode children only. Standard export
        // actions from the grid are not checked here, unlike GetActionsWithPosition.
        public bool HasActionWithPosition(string region)
        {
            if (this.Actions != null)
            {
                ActionNode action = this.Actions.FirstOrDefault(c => c.Position == region);
                return action != null;
            }
            return false;
        }

        // Merges the child actions with the grid's enabled export generators. Union drops
        // duplicates by default equality, and when there is no parent grid only the children are
        // returned.
        public IEnumerable<IWebFormAction> GetAllIWebFormActions()
        {
            IEnumerable<IWebFormAction> enumIWebFormAction = Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>();
            if(GetEnabledStandardActions() != null){
                enumIWebFormAction = enumIWebFormAction.Union(GetEnabledStandardActions());
            }

            return enumIWebFormAction;
        }

        public IEnumerable<IWebFormAction> GetActionsWithPosition(string position)
        {
            return GetAllIWebFormActions().Where(c => (c as IWebFormAction).Position == position);
        }

        // Returns null, not an empty sequence, when the node is not under a GridNode. Callers must
        // check for null before using the result.
        public IEnumerable<IWebFormAction> GetEnabledStandardActions()
        {
            GridNode gridNode = this.ParentGridNode;
            if (gridNode == null)
            {
                return null;
            }

            return gridNode.ExportGenerators.List.Where(x => x.ShouldBeGenerated);
        }

        // An action is orphaned when its Position is not among the regions the layout offers. For
        // example, a position of "Top" in a layout that only lists grid-associated regions makes
        // that action an orphan.
        public IEnumerable<IWebFormAction> GetOrphanActions(LayoutObject layoutObject)
        {
            return GetAllIWebFormActions().Where(c => !layoutObject.AvailableActionsRegions.Contains((c as IWebFormAction).Position));
        }

        // Builds one table row with a cell per action for the given position. It returns null when
        // no action qualifies, so callers can tell "nothing to render" apart from empty markup.
        public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject)
        {
            IEnumerable<IWebFormAction> webFormActionsList;

            // The left grid-associated position also collects orphan actions, so actions whose
            // position has no region in this layout still appear somewhere. The orphans are not
            // filtered by ShouldBeGenerated.
            if (position == "Grid-Associated (Left)")
            {
                webFormActionsList = GetActionsWithPosition(position).Where(x => x.ShouldBeGenerated);
                webFormActionsList = webFormActionsList.Concat(GetOrphanActions(layoutObject));
            }
            else
            {
                webFormActionsList = GetActionsWithPosition(position).Where(x => x.ShouldBeGenerated);
            }

            if (webFormActionsList != null && webFormActionsList.Any())
            {
                StringBuilder sb = new StringBuilder();

                sb.Append(WebLayoutHelper.BeginTable(controlName, actionTableClass));
                // table-row
                sb.Append(WebLayoutHelper.BeginTableRow());

                foreach (IWebFormAction action in webFormActionsList)
                {
                    sb.Append(WebLayoutHelper.BeginTableCell(null, cellClass));

                    sb.Append(action.GetAbstractWebForm(webFormPart));

                    sb.Append(WebLayoutHelper.EndTableCell());
                }
                // end table-row
                sb.Append(WebLayoutHelper.EndTableRow());

                // end table
                sb.Append(WebLayoutHelper.EndTable());

                return sb.ToString();
            }

            return null;
        }

        // Default render gives a full-width table with two cells: Left region actions in the first
        // cell, and all other regions right-aligned in the second. gxui render gives one
        // self-closing toolbar element. Any other Render value returns an empty string.
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            var renderType = Render;
            if (renderType == RenderEnum.Default)
            {
                sb.Append(WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));

                //Generate between <TD></TD> matching with the Table
                sb.Append("<TR>");
                sb.Append("<TD>");
                // Cast throws if a child is not an IWebFormAction, so every child of this node
                // must implement it.
                foreach (IWebFormAction action in this.Children.Cast<IWebFormAction>())
                {
                    if (action.Region != Region_Enum.Left) continue;
                    sb.Append(action.GetWebForm(webFormPart));
                }
                sb.Append("</TD>");

                sb.Append("<TD align=\"right\">");
                foreach (IWebFormAction action in this.Children.Cast<IWebFormAction>())
                {
                    if (action.Region == Region_Enum.Left) continue;
                    sb.Append(action.GetWebForm(webFormPart));
                }
                sb.Append("</TD>");
                sb.Append("</TR>");

                //End of table
                sb.Append(WebForm.EndTable());
            }
            else if (renderType == RenderEnum.gxui)
            {
                // The toolbar is a single element whose content comes from the ToolbarOptions
                // variable at runtime. That is why ApplyTransformationToHtmlForm keeps its
                // OuterXml rather than its InnerXml.
                sb.AppendFormat("<gxgxui.Toolbar {0} />", getGxUIToolbarPropertiesString());
            }
            return sb.ToString();
        }

        // Builds the attribute list for the toolbar element: control name, data variable and full
        // width.
        private string getGxUIToolbarPropertiesString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(string.Format("ControlName=\"{0}\" ", this.GetControlNameFromId("ActionsToolbar")));
            // The ampersand is written as &amp; because this text is later parsed with
            // XmlDocument.LoadXml, where a bare & would make the document invalid.
            sb.AppendFormat("Data=\"&amp;{0}\" ", GetVariableNameFromId("ToolbarOptions"));
            sb.Append("Width=\"100%\" ");
            return sb.ToString();
        }

        // Acts only when there is at least one ActionNode child. It expects the layout to contain
        // a slot whose InternalName equals LayoutSlotName, and it uses that slot's XPath to find
        // the target nodes.
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (GetChildrenByType<ActionNode>().Any())
            {
                LayoutDefinitionActionsNode actionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(
                    n => n.InternalName == this.LayoutSlotName);

                var childNodes =
                    xml.SelectNodes(actionsNode.AttributesTableXpathSearchExpression);

                var actionsAbstractWebFormXmlDoc = new XmlDocument();
                // The abstract form is parsed and only the inner XML of its root is kept, dropping
                // the outer responsive table. Each target node then takes on this node's
                // responsive table id, so the id stays the same while the markup is replaced.
                actionsAbstractWebFormXmlDoc.LoadXml(GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
                string abstractWebFormString = actionsAbstractWebFormXmlDoc.DocumentElement.InnerXml;

                foreach (XmlNode childNode in childNodes)
                {
                    WebLayoutHelper.SetProperty(childNode, "id", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
                    childNode.InnerXml = abstractWebFormString;
                }
            }
        }

        // Same flow as ApplyTransformation, but for the HTML form. It uses the slot's HTML XPath
        // and sets the controlName attribute instead of id.
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (GetChildrenByType<ActionNode>().Any())
            {
                LayoutDefinitionActionsNode actionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(
                    n => n.InternalName == this.LayoutSlotName);

                var childNodes =
                    htmlForm.SelectNodes(actionsNode.AttributesTableHTMLXpathSearchExpression);

                var actionsWebFormXmlDoc = new XmlDocument();
                actionsWebFormXmlDoc.LoadXml(GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
                // gxui output is one toolbar element, so all of it is kept. Default output is
                // wrapped in a table, so only its inner rows are copied into the target node.
                string webFormString = Render == RenderEnum.gxui ? actionsWebFormXmlDoc.DocumentElement.OuterXml : actionsWebFormXmlDoc.DocumentElement.InnerXml;

                foreach (XmlNode childNode in childNodes)
                {
                    WebLayoutHelper.SetProperty(childNode, "controlName", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
                    childNode.InnerXml = webFormString;
                }
            }
        }

        // Renames references to the slot's AttributesTable control so they point to this node's
        // responsive table. An existing entry for that key is overwritten, not duplicated.
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionActionsNode actionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(
                n => n.InternalName == this.LayoutSlotName);
            controlNameMap[actionsNode.GetControlNameFromId("AttributesTable")] = this.GetControlNameFromId("ActionsContainerResponsiveTable");
        }

        // Appends one toolbar item to sbLoadUserControlSDT, either as a top-level button or into
        // the current MenuOption. When the action has security code, that code goes into
        // securityChecksb and the item is wrapped in an If on the activity list entry at the
        // current index.
        private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, string tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
        {
            //opción de menú con acción correspondiente para perfiles activos
            string loadSDT = ac.GenerateSecuritySDTLoadCode();
            bool activeprofiles = loadSDT != null;

            // Unsecured actions leave the index unchanged. Only the secured branch below moves it
            // forward.
            nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;

            //agregamos chequeo por perfiles activos en Load
            if (activeprofiles)
            {
                securityChecksb.AppendLine("//Check action security before loading");
                securityChecksb.Append(loadSDT);
                sbLoadUserControlSDT.AppendLine(String.Format("If &{0}.Item({1}).IsAuthorized", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore));
                nextSecurityActivityIndexAfter = nextSecurityActivityIndexAfter + 1;
            }

            //agregamos instancia de control y propiedades
            sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOption") + " = new()");
            // The Id is the action's InternalName. GenerateExecuteActionCode compares
            // ButtonPressedId against this same value, so the two must stay in sync.
            sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOption") + ".Id = !\"" + ac.InternalName + "\"");
            sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOption") + ".Text = \"" + ac.Caption + "\"");
            sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOption") + ".Type = gxuiToolbarItemTypes.Button");

            // Only image-type actions get an icon, taken as a link to the image resolved in the
            // designer part's model.
            if (ac.Type == ActionTypeEnum.Image)
            {
                sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOption") + ".Icon = " + ac.Image.GetName(this.FormDesignerPart.Model) + ".Link()");
            }

            if (addToMainMenu)
            {
                sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOptions") + ".Buttons.Add(&" + GetVariableNameFromId("ToolbarOption") + ")");
            }
            else
            {
                sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("MenuOption") + ".Items.Add(&" + GetVariableNameFromId("ToolbarOption") + ")");
            }

            // Closes the If opened for secured actions, so the If and EndIf stay balanced.
            if (activeprofiles)
            {
                sbLoadUserControlSDT.AppendLine("EndIf");
            }
        }

        // Returns null unless Render is gxui. Otherwise it emits one Do Case with a Case per
        // Action element found by the relative './/Action' path, each running that action's main
        // method content when the toolbar's pressed id equals its InternalName.
        [BaseDesignerNodeMethodImplementer("ExecuteAction")]
        public string GenerateExecuteActionCode()
        {
            if (Render == RenderEnum.gxui)
            {
                StringBuilder sbExecute = new StringBuilder();
                sbExecute.AppendLine("Do Case");

                IEnumerator<BaseDesignerNode> iterationBaseDesigner;
                iterationBaseDesigner = this.SelectElements(".//Action").GetEnumerator();
                using(iterationBaseDesigner)
                {
                    while (iterationBaseDesigner.MoveNext())
                    {
                        // The cast assumes every element matched by the path is an ActionNode. Any
                        // other node type matched there would make the cast throw.
                        ActionNode node = (ActionNode)iterationBaseDesigner.Current;
                    
                        sbExecute.AppendLine("Case " + this.GetControlNameFromId("ActionsToolbar") + ".ButtonPressedId = \"" + node.InternalName + "\"");
                    
                        sbExecute.Append(node.GenerateMainMethodContentForAction());

                        sbExecute.AppendLine();
                    }
                }

                sbExecute.AppendLine("Endcase");

                return sbExecute.ToString();
            }

            return null;
        }

        // Returns null unless Render is gxui. The output puts all security-loading code first,
        // then the authorization call, then the toolbar building code, because the generated If
        // checks read results that must be filled in before them.
        [BaseDesignerNodeMethodImplementer("LoadOptions")]
        public string GenerateLoadOptionsCode()
        {
            if (Render == RenderEnum.gxui)
            {
                StringBuilder securityChksb = new StringBuilder();
                StringBuilder sbLoadUserControlSDT = new StringBuilder();
                sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOptions") + " = new()");
                // One counter is threaded through all actions in order: top-level actions first,
                // then each group's actions. This gives every secured action a distinct
                // ActivityList index starting at 1.
                int nextSecurityActivityIndex = 1;

                IEnumerable<ActionNode> itActionNode = GetChildrenByType<ActionNode>();
                foreach (ActionNode ac in itActionNode)
                {
                    int tempNextSecurityActivityIndex = nextSecurityActivityIndex;
                    addActionToLoadEvent(ac, securityChksb, sbLoadUserControlSDT, "", tempNextSecurityActivityIndex, true, out nextSecurityActivityIndex);
                }

                //generación de MenuOptions
                IEnumerable<ActionGroupNode> itActionGroupNode = GetChildrenByType<ActionGroupNode>();
                // Each group becomes a fresh MenuOption of type Menu, and its actions are added to
                // that menu's Items instead of to the toolbar buttons.
                foreach (ActionGroupNode grp in itActionGroupNode)
                {
                    sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("MenuOption") + " = new()");
                    sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("MenuOption") + ".Id = !\"" + grp.InternalName + "\"");
                    sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("MenuOption") + ".Text = \"" + grp.Caption + "\"");
                    sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("MenuOption") + ".Type = gxuiToolbarItemTypes.Menu");
                    IEnumerable<ActionNode> itActionNodeOfGroup = grp.GetChildrenByType<ActionNode>();
                    foreach (ActionNode ac in itActionNodeOfGroup)
                    {
                        int tempNextSecurityActivityIndex = nextSecurityActivityIndex;
                        addActionToLoadEvent(ac, securityChksb, sbLoadUserControlSDT, "", tempNextSecurityActivityIndex, false, out nextSecurityActivityIndex);
                    }
                    // The menu is added to the toolbar only when at least one item made it in at
                    // runtime. A group whose actions all fail authorization therefore disappears.
                    sbLoadUserControlSDT.AppendLine("If &" + GetVariableNameFromId("MenuOption") + ".Items.Count>0");
                    sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOptions") + ".Buttons.Add(&" + GetVariableNameFromId("MenuOption") + ")");
                    sbLoadUserControlSDT.AppendLine("EndIf\n");
                }

                // A value above 1 means at least one action was secured. For example, two secured
                // actions leave the counter at 3, so the authorization call over ActivityList is
                // emitted once.
                if (nextSecurityActivityIndex > 1)
                {
                    securityChksb.AppendLine("K2BIsAuthorizedActivityList.Call(&" + ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList") + ")");
                }
                securityChksb.AppendLine(sbLoadUserControlSDT.ToString());

                return securityChksb.ToString();
            }

            return null;
        }

        // The generated events and subroutines take no parameters.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // Returning false means parameters the user adds to these methods are not kept.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        // Non-Default render handles initialization itself through LoadOptions. A node under a
        // BaseGridNode does too, even with Default render.
        public bool HandlesActionInitialization
        {
            get { return Render != RenderEnum.Default || Parent is BaseGridNode; }
        }

        // Only the gxui toolbar dispatches its own actions, through the ExecuteAction event on
        // ButtonPressed.
        public bool HandlesActionInvocation
        {
            get { return Render != RenderEnum.Default; }
        }

        // For gxui this reports no security code and leaves the index unchanged, because
        // GenerateLoadOptionsCode already emits the checks for each toolbar item. Other render
        // modes fall back to the base behavior.
        public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            if (Render == RenderEnum.gxui)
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

        // The toolbar item code sets an icon for image actions and a caption for every action.
        public bool AlwaysRendersImages
        {
            get { return Render == RenderEnum.gxui; }
        }

        public bool AlwaysRendersTooltips
        {
            get { return Render == RenderEnum.gxui; }
        }

        // Returns the button class defined by the matching layout slot. It returns null when the
        // parent is not a LayoutContentNode, when LayoutSlotName is empty, or when no slot has
        // that name.
        internal ClassType GetLayoutDefinedButtonClassValue()
        {
            if (Parent is LayoutContentNode && !string.IsNullOrEmpty(this.LayoutSlotName))
            {
                LayoutDefinitionActionsNode layoutActionsNode =
                    (Parent as LayoutContentNode).GetLayoutDefinitionUIElements()
                                                .Children.FirstOrDefault(
                                                    c => c is LayoutDefinitionActionsNode && ((c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName))
                            as LayoutDefinitionActionsNode;

                return layoutActionsNode != null ? layoutActionsNode.DefaultButtonClass : null;
            }
            return null;
        }

        // Same slot lookup as GetLayoutDefinedButtonClassValue, but returns the slot's default
        // image class.
        internal ClassType GetLayoutDefinedImageClassValue()
        {
            if (Parent is LayoutContentNode && !string.IsNullOrEmpty(this.LayoutSlotName))
            {
                LayoutDefinitionActionsNode layoutActionsNode =
                    (Parent as LayoutContentNode).GetLayoutDefinitionUIElements()
                                                .Children.FirstOrDefault(
                                                    c => c is LayoutDefinitionActionsNode && ((c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName))
                            as LayoutDefinitionActionsNode;

                return layoutActionsNode != null ? layoutActionsNode.DefaultImageClass : null;
            }
            return null;
        }

        // Same slot lookup as GetLayoutDefinedButtonClassValue, but returns the slot's default
        // text class.
        internal ClassType GetLayoutDefinedTextClassValue()
        {
            if (Parent is LayoutContentNode && !string.IsNullOrEmpty(this.LayoutSlotName))
            {
                LayoutDefinitionActionsNode layoutActionsNode =
                    (Parent as LayoutContentNode).GetLayoutDefinitionUIElements()
                                                .Children.FirstOrDefault(
                                                    c => c is LayoutDefinitionActionsNode && ((c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName))
                            as LayoutDefinitionActionsNode;

                return layoutActionsNode != null ? layoutActionsNode.DefaultTextClass : null;
            }
            return null;
        }

        // Returns the slot's default action type as a boxed nullable enum. It returns null under
        // the same conditions as the class lookups above, so callers must check for null before
        // unboxing.
        internal object GetDefaultActionType()
        {
            if (Parent is LayoutContentNode && !string.IsNullOrEmpty(this.LayoutSlotName))
            {
                LayoutDefinitionActionsNode layoutActionsNode =
                    (Parent as LayoutContentNode).GetLayoutDefinitionUIElements()
                                                .Children.FirstOrDefault(
                                                    c => c is LayoutDefinitionActionsNode && ((c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName))
                            as LayoutDefinitionActionsNode;

                ActionTypeEnum? defaultType = (layoutActionsNode != null) ? (ActionTypeEnum?)layoutActionsNode.DefaultType : null;
                return defaultType;
            }
            return null;
        }

        public override int GetHelpPageId()
        {
            return 19921;
        }
    }
}

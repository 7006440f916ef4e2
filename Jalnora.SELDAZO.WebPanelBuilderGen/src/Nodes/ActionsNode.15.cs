/*
 * Defines a designer node that holds a form's action buttons (ActionNode children and
 * ActionGroupNode groups) and turns them into generated output. The Render property picks the
 * path. Default writes a two-cell HTML table or a responsive layout split into left and right
 * regions. gxui writes a single toolbar control fed by SDT variables, and also emits the
 * LoadOptions subroutine that fills those variables and the ExecuteAction event that dispatches
 * button presses. LayoutSlotName ties the node to a matching actions node in a layout definition.
 * That link is used to inject the generated markup into layout containers, map control names and
 * supply default button, image and text classes. Under gxui, each action's security check is
 * folded into the toolbar load code, with a shared activity index threaded through every action.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Common;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Events;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Packages.WebObjects.Adapters;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ids declared here (MenuOption, ToolbarOption, ToolbarOptions, ActionsToolbar,
    /// LoadOptions, ExecuteAction and the container tables) are the keys later passed to
    /// GetVariableNameFromId, GetControlNameFromId and GetEventNameFromId. Each name template
    /// includes {InternalName}.
    /// </summary>
    [NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(Icons), InternalNameVisible = false)]
    [VariableDef("MenuOption", VariableVisibilityType_Enum.None, "{InternalName}_ToolbarMenu", true)]
    [VariableDef("ToolbarOption", VariableVisibilityType_Enum.None, "{InternalName}_ToolbarOption", true)]
    [VariableDef("ToolbarOptions", VariableVisibilityType_Enum.None, "{InternalName}_ToolbarOptions", true)]
    [ControlDef("ActionsToolbar", ControlType_Enum.Layout, ControlVisibilityType_Enum.All, "{InternalName}_Toolbar", false)]
    [MethodDef("LoadOptions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.All, "'E_LoadOptions({InternalName})'", true)]
    [MethodDef("ExecuteAction", MethodType_Enum.Event, MethodVisibilityType_Enum.All, "{InternalName}_Toolbar.ButtonPressed", true)]
    [ControlDef("ActionsContainerTableLeft", ControlType_Enum.Layout, ControlVisibilityType_Enum.All, "ActionsContainerTableLeft_{InternalName}", true)]
    [ControlDef("ActionsContainerTableRight", ControlType_Enum.Layout, ControlVisibilityType_Enum.All, "ActionsContainerTableRight_{InternalName}", true)]
    [ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.Layout, ControlVisibilityType_Enum.All, "ResponsiveTable_ContainerNode_{InternalName}", true)]
    public class ActionsNode : BaseDesignerNode, IInitialize, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicLayoutContentNode
    {
        #region constructionZ

        /// <summary>
        /// Default renders each action's own markup inside tables; gxui renders one toolbar control
        /// whose items are built at runtime from the ToolbarOptions variable.
        /// </summary>
        public enum RenderEnum
        {
            Default,
            gxui,
        }
     

        #region properties

        /// <summary>
        /// Cached parent grid, filled lazily by the getter or set directly through the setter.
        /// </summary>
        private GridNode _parentGridNode;

        internal GridNode ParentGridNode
        {
            get
            {
                // Resolution is only tried while the cache is null, so a node whose parent is not
                // a GridNode repeats the type check on every get and keeps returning null.
                if (_parentGridNode == null)
                {
                    if (Parent is GridNode)
                        _parentGridNode = Parent as GridNode;
                }

                return _parentGridNode;
            }
            set { _parentGridNode = value; }
        }

        /// <summary>
        /// Gets an IEnumerable of ActionNodes belonging to this ActionsNode.
        /// </summary>
        public IEnumerable<ActionNode> Actions
        {
            // Used by HasActionWithPosition; each call runs GetChildrenByType again rather than
            // caching the result.
            get { return GetChildrenByType<ActionNode>(); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [Category("Appearance")]
        [DefaultValue("Default")]
        public RenderEnum Render
        {
            get { return GetPropertyValue<RenderEnum>("Render"); }
            set { this.SetPropertyValue("Render", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue("")]
        [ReadOnly(true)]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { this.SetPropertyValue("LayoutSlotName", value); }
        }

        

        #endregion

        /// <summary>
        /// Only Render has a visibility resolver: it is shown only when the root web form uses the
        /// HTML generator. Any other property name throws, so giving another property a
        /// BaseDesignerNodeVisibleResolver needs a new branch here.
        /// </summary>
        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "Render")
            {
                return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTML);
            }
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        #endregion

        #region code generation

        /// <summary>
        /// Only AfterNodesInitialize with gxui render produces code: a Do call to the LoadOptions
        /// subroutine, so the toolbar data variable is filled by the code from
        /// GenerateLoadOptionsCode. BeforeLoad, AfterLoad and every other event return an empty
        /// string.
        /// </summary>
        string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            StringBuilder sb = new StringBuilder();
            switch (event_type)
            {
                case Event_Type.AfterNodesInitialize:
                    if (this.Render == RenderEnum.gxui)
                        sb.AppendLine("Do " + GetEventNameFromId("LoadOptions"));
                    break;
                case Event_Type.BeforeLoad:
                case Event_Type.AfterLoad:
                    break;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Iterator, so nothing runs until the caller enumerates it. A non-gxui node yields no
        /// variables. A gxui node yields three: ToolbarOptions of type gxuiToolbar, plus
        /// ToolbarOption and MenuOption of type gxuiToolbarItem, each tagged with the id used in
        /// the VariableDef attributes.
        /// </summary>
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
        {
            if (this.Render != RenderEnum.gxui)
                yield break;

            // Assumes the variables part belongs to a WebPanel.
            WebPanel webPanel = varParts.KBObject as WebPanel;

            var variable = new Variable(webPanel.Variables);
            Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "gxuiToolbar", variable);
            yield return new FormVariable(variable, "ToolbarOptions");
            
            variable = new Jalnora.Genexus.Common.Variable(webPanel.Variables);
            Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "gxuiToolbarItem", variable);
            yield return new FormVariable(variable, "ToolbarOption");

            variable = new Jalnora.Genexus.Common.Variable(webPanel.Variables);
            Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "gxuiToolbarItem", variable);
            yield return new FormVariable(variable, "MenuOption");
        }

        /// <summary>
        /// Returns an empty string when the node has no children. Otherwise it returns a full-width
        /// responsive table with one row, where the left-region cell is always appended before the
        /// right-region cell.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            if (this.Children.Count() > 0)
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

        /// <summary>
        /// Appends one cell holding a nested one-row table of the children in the given region,
        /// each wrapped in its own cell. Relies on every child implementing IWebFormAction. A
        /// region with no actions adds no cell, so with only right-side actions the outer row holds
        /// a single cell.
        /// </summary>
        private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
        {
            var actions = Children.Where(action => (action as IWebFormAction).Region == region);
            string controlNameReference = GetControlNameFromId(tableConstant);
            // The container class depends on the region; the right-side class is the starting
            // value and is replaced only for Left.
            string tableClass = "SELDAZOTableActionsRightContainer";
            if (region == Region_Enum.Left)
                tableClass = "LanviRaTableActionsLeftContainer";
            if (actions.Count() > 0)
            {
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.BeginTable(controlNameReference, tableClass));
                sb.Append(WebLayoutHelper.BeginTableRow());
                foreach (IWebFormAction action in actions)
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

        /// <summary>
        /// Compares the string Position of the ActionNode children, not the Region enum. For
        /// example, with children at positions "Top" and "Bottom", an argument of "Bottom" returns
        /// true and "Left" returns false.
        /// </summary>
        public bool HasActionWithPosition(string region)
        {
            if (Actions != null)
            {
                return (Actions.FirstOrDefault(action => action.Position == region) != null);
            }
            return false;
        }

        #region action layout definitions

        /// <summary>
        /// Combines the node's own IWebFormAction children with the enabled export generators of a
        /// parent grid. Union drops duplicates by default equality. Without a parent GridNode, only
        /// the node's own children are returned.
        /// </summary>
        public IEnumerable<IWebFormAction> GetAllIWebFormActions()
        {
            IEnumerable<IWebFormAction> allActions = Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>();
            if (GetEnabledStandardActions() != null)
            {
                allActions = allActions.Union(GetEnabledStandardActions());
            }

            return allActions;
        }

        /// <summary>
        /// Filters the combined actions from GetAllIWebFormActions by exact, case-sensitive
        /// Position match.
        /// </summary>
        public IEnumerable<IWebFormAction> GetActionsWithPosition(string position)
        {
             return GetAllIWebFormActions().Where(c => c.Position == position);
        }

        /// <summary>
        /// Returns null, not an empty sequence, when there is no parent grid, so callers must check
        /// before enumerating. Only generators whose ShouldBeGenerated is true are kept.
        /// </summary>
        public IEnumerable<IWebFormAction> GetEnabledStandardActions()
        {
            if (ParentGridNode == null)
                return null;
            return ParentGridNode.ExportGenerators.List.Where(x => x.ShouldBeGenerated);
        }

        /// <summary>
        /// An orphan is any action whose Position is not listed in the layout's
        /// AvailableActionsRegions. For example, if the layout offers only "Grid-Associated
        /// (Right)", an action at "Top" is an orphan.
        /// </summary>
        public IEnumerable<IWebFormAction> GetOrphanActions(LayoutObject layoutObject)
        {
             return GetAllIWebFormActions().Where(c => !layoutObject.AvailableActionsRegions.Contains(c.Position));
        }

        /// <summary>
        /// Builds a one-row table with one cell per action at the given position whose
        /// ShouldBeGenerated is true. Returns null instead of an empty table when no action
        /// qualifies, so callers can skip the container entirely.
        /// </summary>
        public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject)
        {

            IEnumerable<IWebFormAction> associatedActions = GetActionsWithPosition(position).Where(x => x.ShouldBeGenerated);

            //orphans
            if (position == "Grid-Associated (Left)")
            {
                associatedActions = associatedActions.Concat(GetOrphanActions(layoutObject));
            }

            if (!associatedActions.Any())
                return null;
            
            StringBuilder sb = new StringBuilder();
            sb.Append(WebLayoutHelper.BeginTable(controlName, actionTableClass));
            sb.Append(WebLayoutHelper.BeginTableRow());
            foreach (IWebFormAction cell in associatedActions)
            {
                sb.Append(WebLayoutHelper.BeginTableCell(null, cellClass));
                sb.Append((cell as IAbstractWebFormGenerator).GetAbstractWebForm(webFormPart));
                sb.Append(WebLayoutHelper.EndTableCell());
            }
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            return sb.ToString();
        }

        #endregion

        #region webform generation

        /// <summary>
        /// Default writes one table: a left cell with the left-region actions, then a right-aligned
        /// cell with the right-region actions, each action providing its own HTML. gxui writes a
        /// single self-closing toolbar tag. Any other Render value returns an empty string.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            if (this.Render == RenderEnum.Default)
            {
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));
                sb.Append("<TR>");
                sb.Append("<TD>");
                foreach (IWebFormAction action in this.Children)
                {
                    if (action.Region == Region_Enum.Left)
                    {
                        sb.Append(((IWebFormGenerator) action).GetWebForm(webFormPart));
                    }
                }
                sb.Append("</TD>");
                sb.Append("<TD align=\"right\">");
                foreach (IWebFormAction action in this.Children)
                {
                    if (action.Region == Region_Enum.Right)
                    {
                        sb.Append(((IWebFormGenerator) action).GetWebForm(webFormPart));
                    }
                }
                sb.Append("</TD>");
                sb.Append("</TR>");
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
            }
            else if (this.Render == RenderEnum.gxui)
            {
                sb.AppendFormat("<gxgxui.Toolbar {0} />", getGxUIToolbarPropertiesString());
            }

            return sb.ToString();
        }

        /// <summary>
        /// Binds the toolbar to the control name for ActionsToolbar and to the ToolbarOptions
        /// variable as its data. The &amp; variable prefix is written as &amp;amp; because this
        /// markup is later parsed by XmlDocument, where a bare &amp; is not well-formed.
        /// </summary>
        private string getGxUIToolbarPropertiesString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(string.Format("ControlName=\"{0}\" ", GetControlNameFromId("ActionsToolbar")));
            sb.AppendFormat("Data=\"&amp;{0}\" ", GetVariableNameFromId("ToolbarOptions"));
            sb.Append("Width=\"100%\" ");
            return sb.ToString();
        }

        /// <summary>
        /// Runs only when there is at least one ActionNode child. The abstract form is parsed, and
        /// only the markup inside its root element is kept. Every container matched by the slot's
        /// XPath gets the responsive table's control name as its id and has its content replaced by
        /// that markup. Requires LayoutSlotName to match an actions node in the layout definition
        /// and the abstract form to be well-formed XML with one root.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (this.GetChildrenByType<ActionNode>().Any())
            {
                XmlDocument xd = new XmlDocument();
                xd.LoadXml(this.GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
                string abstractWebForm = xd.DocumentElement.InnerXml;
                LayoutDefinitionActionsNode actionsNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
                XmlNodeList actionsContainers = xml.SelectNodes(actionsNode.AttributesTableXpathSearchExpression);
                foreach (XmlNode ac in actionsContainers)
                {
                    WebLayoutHelper.SetProperty(ac, "id", GetControlNameFromId("ActionsContainerResponsiveTable"));
                    ac.InnerXml = abstractWebForm;
                }
            }
        }

        /// <summary>
        /// Same steps as ApplyTransformation, but for the HTML form: it uses GetWebForm, the HTML
        /// XPath expression of the slot, and a controlName attribute instead of id.
        /// </summary>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (this.GetChildrenByType<ActionNode>().Any())
            {
                XmlDocument xd = new XmlDocument();
                xd.LoadXml(this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
                string htmlBody = xd.DocumentElement.InnerXml;
                LayoutDefinitionActionsNode actionsNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
                XmlNodeList actionsContainers = htmlForm.SelectNodes(actionsNode.AttributesTableHTMLXpathSearchExpression);
                foreach (XmlNode ac in actionsContainers)
                {
                    WebLayoutHelper.SetProperty(ac, "controlName", GetControlNameFromId("ActionsContainerResponsiveTable"));
                    ac.InnerXml = htmlBody;
                }
            }
        }

        /// <summary>
        /// Maps the layout slot's AttributesTable control name to this node's responsive table
        /// name, overwriting any earlier entry for that key. The variable maps are not touched.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionActionsNode actionsNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
            controlNameMap[actionsNode.GetControlNameFromId("AttributesTable")] = GetControlNameFromId("ActionsContainerResponsiveTable");
        }

        #endregion

        #region Procedure-like logic methods

        /// <summary>
        /// Adds an action's security code and call to the SDT calls tabs.
        /// </summary>
        /// <param name="ac">Standalone action button</param>
        /// <param name="securityChecksb">StringBuilder to add the security code</param>
        /// <param name="sbLoadUserControlSDT">StringBuilder to add the SDT code</param>
        /// <param name="tabs">indentation to use in the beginning</param>
        /// <param name="nextSecurityActivityIndexBefore">index to start counting (as inputed)</param>
        /// <param name="addToMainMenu">indicates whether to load the action into the first node</param>
        /// <param name="nextSecurityActivityIndexAfter">index to start counting (update to output)</param>
        private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, string tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
        {
            // A non-null security load means the action is secured. Its load code goes into the
            // security builder, and its toolbar item is wrapped in an If on the activity list item
            // at the incoming index. The outgoing index is then one higher; for an unsecured
            // action it stays the same. For example, two secured actions starting at 1 check
            // Item(1) and Item(2) and return 3.
            string securityLoad = ac.GenerateSecuritySDTLoadCode();
            bool hasCaption = securityLoad != null;
            nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;

            if (hasCaption)
            {
                securityChecksb.AppendLine("//Check action security before loading");
                securityChecksb.Append(securityLoad);
                sbLoadUserControlSDT.AppendLine(string.Format("If &{0}.Item({1}).IsAuthorized", (FormDesignerPart.RootElement as BaseDesignerNode).GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore));
                nextSecurityActivityIndexAfter++;
                tabs = tabs + "\t";
            }

            // Builds a fresh toolbar item each time. Its Id is the action's InternalName, the same
            // value ExecuteAction later compares with ButtonPressedId. Its Text is the caption,
            // and its type is always Button.
            sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOption") + " = new()");
            sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOption") + ".Id = !\"" + ac.InternalName + "\"");
            sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOption") + ".Text = \"" + ac.Caption + "\"");
            sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOption") + ".Type = gxuiToolbarItemTypes.Button");
            // The icon is only set for image-type actions, using a link to the named image of the
            // model.
            if (ac.Type == ActionTypeEnum.Image)
            {
                sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOption") + ".Icon = " + ac.Image.GetName(FormDesignerPart.Model) + ".Link()");
            }
            // Top-level actions go straight into the toolbar's Buttons. Grouped actions go into
            // the current MenuOption's Items, so the caller must have created MenuOption first.
            if(addToMainMenu)
                sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOptions") + ".Buttons.Add(&" + GetVariableNameFromId("ToolbarOption") + ")");
            else
                sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("MenuOption") + ".Items.Add(&" + GetVariableNameFromId("ToolbarOption") + ")");
            // Closes the authorization If opened above, so the item is only built and added when
            // the action is authorized.
            if (hasCaption)
            {
                sbLoadUserControlSDT.AppendLine("EndIf");
            }
        }

        #endregion

        #region Event Implementation

        [BaseDesignerNodeMethodImplementer("ExecuteAction")]
        public string GenerateExecuteActionCode()
        {
            // Emits one Do Case branch per Action element found by the ".//Action" selection, so
            // actions nested in groups are dispatched too. Each branch matches the pressed toolbar
            // id to the action's InternalName and inlines that action's main code. Returns null
            // for Default render.
            if (Render == RenderEnum.gxui)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Do Case");
                foreach (ActionNode a in base.SelectElements(".//Action"))
                {
                    sb.AppendLine("Case " + GetControlNameFromId("ActionsToolbar") + ".ButtonPressedId = \"" + a.InternalName + "\"");
                    sb.Append(a.GenerateMainMethodContentForAction());
                    sb.AppendLine();
                }
                sb.AppendLine("Endcase");
                return sb.ToString();
            }
            return null;
        }

        [BaseDesignerNodeMethodImplementer("LoadOptions")]
        public string GenerateLoadOptionsCode()
        {
            // Order matters. Top-level actions are loaded first, then each group with its own
            // actions, and the security index is threaded through all of them in that order. The
            // final text is all the security load code, then the authorization call, then the
            // toolbar-building code.
            if (Render == RenderEnum.gxui)
            {
                StringBuilder mainSBApproach = new StringBuilder();

                StringBuilder sbLoadUserControlSDT = new StringBuilder();
                sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOptions") + " = new()");

                // Activity list positions start at 1; the value after the loops equals one more
                // than the number of secured actions.
                int securityActivityIndex = 1;
                int tempSecurityActivityIndex = 0;

                foreach (ActionNode ac in GetChildrenByType<ActionNode>())
                {
                    addActionToLoadEvent(ac, mainSBApproach, sbLoadUserControlSDT, "", securityActivityIndex, true, out tempSecurityActivityIndex);
                    securityActivityIndex = tempSecurityActivityIndex;
                }
                
                foreach (ActionGroupNode group in GetChildrenByType<ActionGroupNode>())
                {
                    // Each group reuses the MenuOption variable, recreated here before its actions
                    // are added to its Items.
                    sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("MenuOption") + " = new()");
                    sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("MenuOption") + ".Id = !\"" + group.InternalName + "\"");
                    sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("MenuOption") + ".Text = \"" + group.Caption + "\"");
                    sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("MenuOption") + ".Type = gxuiToolbarItemTypes.Menu");

                    foreach (ActionNode ac in group.GetChildrenByType<ActionNode>())
                    {
                        addActionToLoadEvent(ac, mainSBApproach, sbLoadUserControlSDT, "", securityActivityIndex, false, out tempSecurityActivityIndex);
                        securityActivityIndex = tempSecurityActivityIndex;
                    }
                    // A group is added to the toolbar only if at least one item ended up in it at
                    // runtime. For example, a group whose every action fails authorization adds no
                    // empty menu.
                    sbLoadUserControlSDT.AppendLine("If &" + GetVariableNameFromId("MenuOption") + ".Items.Count>0");
                    sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOptions") + ".Buttons.Add(&" + GetVariableNameFromId("MenuOption") + ")");
                    sbLoadUserControlSDT.AppendLine("EndIf" +"\n");

                }
                // The authorization procedure is only called if at least one action was secured.
                // For example, one secured action leaves the index at 2, so the call is emitted;
                // none leaves it at 1, so it is not.
                if (securityActivityIndex > 1)
                    mainSBApproach.AppendLine("SELDAZOIsAuthorizedActivityList.Call(&" + (FormDesignerPart.RootElement as BaseDesignerNode).GetVariableNameFromId("ActivityList") + ")");
                mainSBApproach.AppendLine(sbLoadUserControlSDT.ToString());
                StringBuilder code = mainSBApproach;
                return code.ToString();
            }
            return null;
        }
        #endregion

        #region security generation

        /// <summary>
        /// No parameters are generated for this node's methods.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// User-edited parameters of this node's methods are not kept.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        public bool HandlesActionInitialization
        {
            // True for gxui render, or when the node sits directly under a BaseGridNode, whatever
            // the render.
            get { return Render != RenderEnum.Default || (Parent is BaseGridNode); }
        }

        public bool HandlesActionInvocation
        {
            // True only for gxui, where presses are dispatched by the generated ExecuteAction
            // code.
            get { return Render != RenderEnum.Default;}
        }

        
        #endregion

        #region Security Generation

        /// <summary>
        /// Under gxui, security is already emitted inside LoadOptions by addActionToLoadEvent. This
        /// override therefore adds nothing: empty strings, an unchanged index, and false. Other
        /// renders defer to the base implementation.
        /// </summary>
        public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            if (Render == RenderEnum.gxui)
            {
                loadSDT = String.Empty;
                checkPermission = String.Empty;
                afterIndex = beforeIndex;
                return false;
            }
            return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);
        }
        

        #endregion

        public bool AlwaysRendersImages
        {
            // True only for gxui.
            get { return (this.Render == RenderEnum.gxui); }
        }

        public bool AlwaysRendersTooltips
        {
            // True only for gxui.
            get { return (this.Render == RenderEnum.gxui); }
        }

        #region dynamic layout logic implementation

        /// <summary>
        /// Looks among the layout definition UI elements of the parent LayoutContentNode for the
        /// actions node whose InternalName equals LayoutSlotName, and returns its default button
        /// class. Returns null when the slot name is empty, the parent is not a LayoutContentNode,
        /// or nothing matches.
        /// </summary>
        internal ClassType GetLayoutDefinedButtonClassValue()
        {
            if (!String.IsNullOrEmpty(LayoutSlotName) && Parent is LayoutContentNode)
            {
                LayoutDefinitionActionsNode ldActionsNode = (Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
                if (ldActionsNode != null)
                    return ldActionsNode.DefaultButtonClass;
            }
            return null;
        }

        /// <summary>
        /// Same lookup as GetLayoutDefinedButtonClassValue, returning the slot's default image
        /// class, or null under the same conditions.
        /// </summary>
        internal ClassType GetLayoutDefinedImageClassValue()
        {
            if (!String.IsNullOrEmpty(LayoutSlotName) && Parent is LayoutContentNode)
            {
                LayoutDefinitionActionsNode ldActionsNode = (Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
                if (ldActionsNode != null)
                    return ldActionsNode.DefaultImageClass;
            }
            return null;
        }

        /// <summary>
        /// Same lookup as GetLayoutDefinedButtonClassValue, returning the slot's default text
        /// class, or null under the same conditions.
        /// </summary>
        internal ClassType GetLayoutDefinedTextClassValue()
        {
            if (!String.IsNullOrEmpty(LayoutSlotName) && Parent is LayoutContentNode)
            {
                LayoutDefinitionActionsNode ldActionsNode = (Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
                if (ldActionsNode != null)
                    return ldActionsNode.DefaultTextClass;
            }
            return null;
        }

        /// <summary>
        /// Same lookup as GetLayoutDefinedButtonClassValue, returning the slot's DefaultType boxed
        /// as object, or null when there is no slot, no layout content parent or no match.
        /// </summary>
        internal object GetDefaultActionType()
        {
            if (!String.IsNullOrEmpty(LayoutSlotName) && Parent is LayoutContentNode)
            {
                LayoutDefinitionActionsNode ldActionsNode = (Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
                return (ldActionsNode != null) ? (object)(ldActionsNode.DefaultType) : null;
            }
            return null;
        }

        #endregion

        #endregion

        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19921;
        }
    }
}

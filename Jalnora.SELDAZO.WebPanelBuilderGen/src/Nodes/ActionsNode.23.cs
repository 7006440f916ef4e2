/*
 * Turns an actions container node of a web panel designer, with its action and action-group
 * children, into form markup and generated event code. The Render property picks the path. Default
 * lays each child's own form into left and right table regions. The gxui mode emits one toolbar
 * control bound to a toolbar-options variable and declares the three variables it needs. It also
 * generates a LoadOptions subroutine, called from Start, that fills the toolbar, and an
 * ExecuteAction event that dispatches on the pressed button id. Layout transformations parse the
 * generated markup as XML and inject it into the slot named by LayoutSlotName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.UI.Framework.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Xml;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Types;

using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.Settings;
using Artech.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

#pragma warning disable 1591
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [MethodDef("ExecuteAction", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "{InternalName}_Toolbar.ButtonPressed", true)]
    [MethodDef("LoadOptions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_LoadOptions({InternalName})'", true)]


    [ControlDef("ActionsToolbar", ControlType_Enum.Other, ControlVisibilityType_Enum.Protected, "{InternalName}_Toolbar", false)]
	[ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.Other, ControlVisibilityType_Enum.Protected, "ResponsiveTable_ContainerNode_{InternalName}", true)]
	[ControlDef("ActionsContainerTableLeft", ControlType_Enum.Other, ControlVisibilityType_Enum.Protected, "ActionsContainerTableLeft_{InternalName}", true)]
	[ControlDef("ActionsContainerTableRight", ControlType_Enum.Other, ControlVisibilityType_Enum.Protected, "ActionsContainerTableRight_{InternalName}", true)]

	[VariableDef("ToolbarOption", VariableVisibilityType_Enum.Private, "{InternalName}_ToolbarOption", true)]
    [VariableDef("ToolbarOptions", VariableVisibilityType_Enum.Private, "{InternalName}_ToolbarOptions", true)]
    [VariableDef("MenuOption", VariableVisibilityType_Enum.Private, "{InternalName}_ToolbarMenu", true)]

    [NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
  
    public partial class ActionsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IInitialize, IBaseDesignerNode, INodeIsVisibleProperty, IDynamicLayoutContentNode
    {
        // Lazily caches the parent as a GridNode; the setter overrides the cached value.
        internal GridNode ParentGridNode
        {
            get
            {
                // Null means both "not cached yet" and "parent is not a grid", so for a non-grid
                // parent the cast is repeated on every read and the result stays null.
                if (_parentGridNode == null)
                {
                    _parentGridNode = this.Parent as GridNode;
                }
                return this._parentGridNode;
            }
            set
            {
                this._parentGridNode = value;
            }
        }

        // Used by HasActionWithPosition; it only covers children that GetChildrenByType returns as
        // ActionNode, not the grid's standard actions.
        public IEnumerable<ActionNode> Actions
        {
            get { return GetChildrenByType<ActionNode>(); }
        }

        // Chooses between the Default table rendering and the gxui toolbar; most generation
        // members below branch on this value. Its designer visibility is decided by
        // IsVisibleProperty.
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver()]
		[DefaultValue ("Default")]
        [NodePropertyDefinition()]
        public RenderEnum Render
        {
            get { return this.GetPropertyValue<RenderEnum>("Render"); }
            set { this.SetPropertyValue("Render", value); }
        }

        // Matched against the InternalName of layout definition children to find the slot this
        // node fills. When it is empty, the GetLayoutDefined* methods return null.
        [NodePropertyDefinition()]
        [DefaultValue ("")]
        [ReadOnly (true)]
        public String LayoutSlotName
        {
            get { return this.GetPropertyValue<String>("LayoutSlotName"); }
            set { this.SetPropertyValue("LayoutSlotName", value); }
        }

        #region INodeIsVisibleProperty Members

        // Only Render is handled: it is hidden when the root web form generator is AbstractOnly.
        // Any other property name throws, so a new property marked with the visible resolver needs
        // its own branch here.
        public virtual bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            if (propertyName == "Render")
                return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.AbstractOnly;
            throw new Exception.WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }
        #endregion

        #region IInitialize Members

        // Only the Start event produces code; WorkingWithDialog, DialogCompleted and any other
        // event type return an empty string.
        string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            StringBuilder sb = new StringBuilder();
            switch (event_type)
            {
                case Event_Type.Start:
                    // In gxui mode the toolbar data must be built before display, so Start calls
                    // the LoadOptions subroutine by the event name registered for it in the
                    // MethodDef attribute. Default render emits nothing.
                    if (this.Render == RenderEnum.gxui)
                    {
                        sb.AppendLine("Do " + GetEventNameFromId("LoadOptions"));
                    }
                    break;
                case Event_Type.WorkingWithDialog:
                case Event_Type.DialogCompleted:
                    break;
            }
            return sb.ToString();
        }

        #endregion

        #region IVariablesGenerator Members

        // Iterator, so the body runs only when the result is enumerated. Nothing is yielded in
        // Default render. In gxui mode it yields three variables whose ids match the VariableDef
        // attributes: ToolbarOptions as gxuiToolbar, and ToolbarOption and MenuOption as
        // gxuiToolbarItem.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
        {
            if (this.Render == ActionsNode.RenderEnum.gxui)
            {
                WebPanel part = varParts.KBObject as WebPanel;
                Variable toolbarOptionsVariable = new Variable(part.Variables);
                Jalnora.Genexus.Common.Types.DataType.ParseInto(part.Model, "gxuiToolbar", toolbarOptionsVariable);
                // The second argument is the VariableDef id, which later resolves through
                // GetVariableNameFromId to the real variable name used in LoadOptions.
                yield return new FormVariable(toolbarOptionsVariable, "ToolbarOptions");
                Variable toolbarOptionVariable = new Variable(part.Variables);
                Jalnora.Genexus.Common.Types.DataType.ParseInto(part.Model, "gxuiToolbarItem", toolbarOptionVariable);
                yield return new FormVariable(toolbarOptionVariable, "ToolbarOption");
                Variable menuOptionVariable = new Variable(part.Variables);
                Jalnora.Genexus.Common.Types.DataType.ParseInto(part.Model, "gxuiToolbarItem", menuOptionVariable);
                yield return new FormVariable(menuOptionVariable, "MenuOption");
            }
        }

        #endregion

        #region IAbstractWebFormGenerator Members

        // With no children it returns an empty string. Otherwise it builds one responsive table
        // holding a single row. The left cell is always written before the right one, whatever the
        // child order.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder abstractWebForm = new StringBuilder();

            if (this.Children.Count() > 0)
            {
                abstractWebForm.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("ActionsContainerResponsiveTable"), "LanviRaTable_FullWidth"));
                abstractWebForm.Append(WebLayoutHelper.BeginTableRow());
                AddActionsByRegion("ActionsContainerTableLeft", ref abstractWebForm, webFormPart, Region_Enum.Left);
                AddActionsByRegion("ActionsContainerTableRight", ref abstractWebForm, webFormPart, Region_Enum.Right);
                abstractWebForm.Append(WebLayoutHelper.EndTableRow());
                abstractWebForm.Append(WebLayoutHelper.EndTable());
            }

            return abstractWebForm.ToString();
        }
        // Filters children by their Region and wraps the matching children's abstract forms in one
        // cell holding a named inner table. Every child is expected to implement IWebFormAction
        // and IAbstractWebFormGenerator.
        private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
        {
            // The Where is lazy and is enumerated twice, once by Count and once by the foreach.
            IEnumerable<BaseDesignerNode> actionsByRegion = this.Children.Where(action => (action as IWebFormAction).Region == region);
            string tableClass;
            // Only the CSS class depends on the region; any non-Left value passed in gets the
            // right-container class.
            if (region == Region_Enum.Left)
            {
                tableClass = "LanviRaTableActionsLeftContainer";
            }
            else
            {
                tableClass = "SELDAZOTableActionsRightContainer";
            }
            // An empty region writes no cell at all. With only right actions, for example, the row
            // ends up with a single cell.
            if (actionsByRegion.Count() > 0)
            {
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId(tableConstant), tableClass));
                sb.Append(WebLayoutHelper.BeginTableRow());
                foreach (BaseDesignerNode node in actionsByRegion)
                {
                    IWebFormAction current = (IWebFormAction)node;
                    sb.Append(WebLayoutHelper.BeginTableCell(null, "LanviRaTableCell_ActionContainer"));
                    sb.Append(((IAbstractWebFormGenerator)current).GetAbstractWebForm(webFormPart));
                    sb.Append(WebLayoutHelper.EndTableCell());
                }
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());
                sb.Append(WebLayoutHelper.EndTableCell());
            }
        }
        #endregion

        // Compares the Position string exactly and looks only at ActionNode children. Unlike
        // GetActionsWithPosition, it ignores the grid's standard actions.
        public bool HasActionWithPosition(string region)
        {
            if (this.Actions != null)
            {
                return this.Actions.FirstOrDefault(action => action.Position == region) != null;
            }
            return false;
        }

        // Merges the children that implement IWebFormAction with the parent grid's enabled export
        // generators. Union drops duplicates by default equality. GetEnabledStandardActions is
        // evaluated twice, once for the null test and once for the merge.
        public IEnumerable<IWebFormAction> GetAllIWebFormActions()
        {
            IEnumerable<IWebFormAction> actions = base.Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>();
            if (GetEnabledStandardActions() != null)
            {
                actions = actions.Union(GetEnabledStandardActions());
            }
            return actions;
        }

        // Exact, case-sensitive string match on Position, applied to children and standard actions
        // alike.
        public IEnumerable<IWebFormAction> GetActionsWithPosition(string position)
        {
            return GetAllIWebFormActions().Where(c => c.Position == position);
        }

        // Returns null rather than an empty sequence when the parent is not a GridNode, so callers
        // must test for null before using the result.
        public IEnumerable<IWebFormAction> GetEnabledStandardActions()
        {
            var parentGrid = ParentGridNode;
            if (parentGrid == null) return null;

            return parentGrid.ExportGenerators.List.Where(x => x.ShouldBeGenerated);
        }

        // Orphans are actions whose Position is not one of the regions the layout offers. Without
        // this they would have no slot and would not be rendered.
        public IEnumerable<IWebFormAction> GetOrphanActions(LayoutObject layoutObject)
        {
            return GetAllIWebFormActions().Where(c => !layoutObject.AvailableActionsRegions.Contains(c.Position));
        }

        // Builds one table row with a cell per action for a grid-associated position. It returns
        // null, not an empty string, when no action qualifies, so callers can skip the table
        // entirely.
        public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject)
        {            
            IEnumerable<IWebFormAction> actions = GetActionsWithPosition(position).Where(x => x.ShouldBeGenerated);
            // The left grid-associated position also collects the orphan actions, so actions
            // placed in a region the layout lacks still appear somewhere.
            if (string.Equals(position, "Grid-Associated (Left)"))
            {
                actions = actions.Concat(GetOrphanActions(layoutObject));
            }
            if (!actions.Any())
            {
                return null;
            }
            StringBuilder sb = new StringBuilder();
            sb.Append(WebLayoutHelper.BeginTable(controlName, actionTableClass));
            sb.Append(WebLayoutHelper.BeginTableRow());
            foreach (IWebFormAction current in actions)
            {
                sb.Append(WebLayoutHelper.BeginTableCell(null, cellClass));
                sb.Append(((IAbstractWebFormGenerator)current).GetAbstractWebForm(webFormPart));
                sb.Append(WebLayoutHelper.EndTableCell());
            }
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            return sb.ToString();
        }

        #region IWebFormGenerator Members

        // Default render writes a two-cell table: the left cell holds Left-region children and the
        // right-aligned cell holds Right-region children. It makes two passes over the children so
        // that the order within each region follows child order. In gxui mode it writes one
        // self-closing toolbar element. Any other Render value yields an empty string.
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            RenderEnum renderEnum = this.Render;
            if (renderEnum == RenderEnum.Default)
            {
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));
                sb.Append("<TR>");
                sb.Append("<TD>");
                foreach (BaseDesignerNode n in this.Children)
                {
                    IWebFormAction action = n as IWebFormAction;
                    // Children whose region is neither Left nor Right are skipped by both loops.
                    if (action.Region == Region_Enum.Left)
                    {
                        sb.Append(((IWebFormGenerator)n).GetWebForm(webFormPart));
                    }
                }
                sb.Append("</TD>");
                sb.Append("<TD align=\"right\">");
                foreach (BaseDesignerNode n in this.Children)
                {                    
                    IWebFormAction action = n as IWebFormAction;
                    if (action.Region == Region_Enum.Right)
                    {
                        sb.Append(((IWebFormGenerator)n).GetWebForm(webFormPart));
                    }
                }
                sb.Append("</TD>");
                sb.Append("</TR>");
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
            }
            else if (renderEnum == RenderEnum.gxui)
            {
                sb.AppendFormat("<gxgxui.Toolbar {0} />", getGxUIToolbarPropertiesString());
            }
            return sb.ToString();
        }

        #endregion

        // Produces the toolbar attributes: the control name, the data binding to the
        // ToolbarOptions variable, and full width.
        private string getGxUIToolbarPropertiesString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(string.Format("ControlName=\"{0}\" ", this.GetControlNameFromId("ActionsToolbar")));
            // The ampersand is written as &amp; because this markup is later parsed with LoadXml.
            // A variable named X therefore reads as Data="&X" once parsed, the same &X reference
            // form used in the generated code lines.
            sb.AppendFormat("Data=\"&amp;{0}\" ", this.GetVariableNameFromId("ToolbarOptions"));
            sb.Append("Width=\"100%\" ");
            return sb.ToString();
        }

        // Runs only when there is at least one ActionNode child; group-only containers leave the
        // layout untouched. It expects a slot whose InternalName equals LayoutSlotName and an
        // abstract form that parses as a single-root XML document.
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (this.GetChildrenByType<ActionNode>().Any())
            {
                XmlDocument d = new XmlDocument();
                d.LoadXml(this.GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
                // The root element is the responsive table from GetAbstractWebForm. Taking its
                // inner XML lets each matched layout element become the container itself, after
                // its id is renamed below.
                string innerXml = d.DocumentElement.InnerXml;
                LayoutDefinitionActionsNode layoutActionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
                // Every element that the slot's XPath matches gets the same id and the same
                // content.
                foreach (XmlNode current in xml.SelectNodes(layoutActionsNode.AttributesTableXpathSearchExpression))
                {
                    WebLayoutHelper.SetProperty(current, "id", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
                    current.InnerXml = innerXml;
                }
            }
        }

        // Mirrors ApplyTransformation for the HTML form. It uses GetWebForm, the slot's HTML
        // XPath, and the controlName attribute instead of id.
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (this.GetChildrenByType<ActionNode>().Any())
            {
                XmlDocument d = new XmlDocument();
                d.LoadXml(this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
                string innerXml = d.DocumentElement.InnerXml;
                LayoutDefinitionActionsNode layoutActionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
                foreach (XmlNode current in htmlForm.SelectNodes(layoutActionsNode.AttributesTableHTMLXpathSearchExpression))
                {
                    WebLayoutHelper.SetProperty(current, "controlName", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
                    current.InnerXml = innerXml;
                }
            }
        }

        // Maps the slot's AttributesTable control name to this node's container name, so
        // references made in the layout resolve to the renamed control. The other maps are left
        // unchanged.
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionActionsNode layoutActionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            controlNameMap[layoutActionsNode.GetControlNameFromId("AttributesTable")] = this.GetControlNameFromId("ActionsContainerResponsiveTable");
        }

        // Appends the code that creates one toolbar item to sbLoadUserControlSDT. If the action
        // supplies security load code, that code goes into securityChecksb and the item is wrapped
        // in an If on ActivityList.Item(index).IsAuthorized, which consumes one index. For
        // example, before=3 with security checks Item(3) and returns after=4, while before=3
        // without security returns after=3.
        private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, String tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
        {
            string generateSecuritySDTLoadCode = ac.GenerateSecuritySDTLoadCode();
            bool hasSecurityCode = generateSecuritySDTLoadCode != null;

            // Starts unchanged so that actions without security consume no index. This keeps
            // ActivityList positions aligned with the order in which security load code was
            // appended.
            nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;
            if (hasSecurityCode)
            {
                securityChecksb.AppendLine("//Check action security before loading");
                securityChecksb.Append(generateSecuritySDTLoadCode);
                sbLoadUserControlSDT.AppendLine(string.Format("If &{0}.Item({1}).IsAuthorized", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore));
                nextSecurityActivityIndexAfter = nextSecurityActivityIndexAfter + 1;
                tabs = tabs + "\t";
            }
            sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + " = new()");
            // The item id is the action's InternalName, which ExecuteAction later compares with
            // the pressed button id.
            sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + ".Id = !\"" + ac.InternalName + "\"");
            sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + ".Text = \"" + ac.Caption + "\"");            
            sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + ".Type = gxuiToolbarItemTypes.Button");
            // Only Image actions get an icon, taken as a link to the named image in the model.
            if (ac.Type == ActionTypeEnum.Image)
            {
                sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + ".Icon = " + ac.Image.GetName(this.FormDesignerPart.Model) + ".Link()");
            }
            // Top-level actions go straight onto the toolbar's Buttons; grouped actions go into
            // the current MenuOption's Items.
            if (addToMainMenu)
            {
                sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOptions") + ".Buttons.Add(&" + this.GetVariableNameFromId("ToolbarOption") + ")");
            }
            else
            {
                sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + ".Items.Add(&" + this.GetVariableNameFromId("ToolbarOption") + ")");
            }
            if (hasSecurityCode)
            {
                sbLoadUserControlSDT.AppendLine("EndIf");
            }
        }


        // Returns null unless the render mode is gxui, so no event body is generated. The
        // ".//Action" path selects descendants, which includes actions nested in groups. Each Case
        // matches the toolbar's ButtonPressedId against the InternalName that LoadOptions assigned
        // as the item id.
        [BaseDesignerNodeMethodImplementer("ExecuteAction")]
        public string GenerateExecuteActionCode()
        {
            if (this.Render != RenderEnum.gxui)
            {
                return null;
            }
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Do Case");
            foreach (ActionNode action in this.SelectElements(".//Action"))
            {
                sb.AppendLine("Case " + GetControlNameFromId("ActionsToolbar") + ".ButtonPressedId = \"" + action.InternalName + "\"");
                sb.Append(action.GenerateMainMethodContentForAction());
                sb.AppendLine();
            }
            sb.AppendLine("Endcase");
            return sb.ToString();
        }

        // Returns null for Default render. The output has three parts in this order: the security
        // load code collected in sb, then the authorization call, then the toolbar construction in
        // sbMenu. The order matters because the If checks in sbMenu read the IsAuthorized results
        // that the call fills in.
        [BaseDesignerNodeMethodImplementer("LoadOptions")]        
        public string GenerateLoadOptionsCode()
        {
            if (Render == ActionsNode.RenderEnum.Default)
            {
                return null;
            }
            StringBuilder sb = new StringBuilder();
            StringBuilder sbMenu = new StringBuilder();
            // Re-creating the toolbar data each time the subroutine runs keeps buttons from piling
            // up over repeated calls.
            sbMenu.AppendLine("&" + this.GetVariableNameFromId("ToolbarOptions") + " = new()");
            // Activity indices are 1-based, and i holds the next free index.
            int i = 1;
            int ni;
            foreach (ActionNode ac in GetChildrenByType<ActionNode>())
            {
                addActionToLoadEvent(ac, sb, sbMenu, "", i, true, out ni);
                i = ni;
            }
            foreach (ActionGroupNode actionGroup in GetChildrenByType<ActionGroupNode>())
            {
                // MenuOption is reset for each group so that items from the previous group are not
                // carried over.
                sbMenu.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + " = new()");
                sbMenu.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + ".Id = !\"" + actionGroup.InternalName + "\"");
                sbMenu.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + ".Text = \"" + actionGroup.Caption + "\"");
                sbMenu.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + ".Type = gxuiToolbarItemTypes.Menu");
                foreach (ActionNode ac2 in actionGroup.GetChildrenByType<ActionNode>())
                {
                    addActionToLoadEvent(ac2, sb, sbMenu, "", i, false, out ni);
                    i = ni;
                }
                // The group is added only if its menu ended up with items, for example when at
                // least one of its actions passed its runtime authorization check, so empty menus
                // never reach the toolbar.
                sbMenu.AppendLine("If &" + GetVariableNameFromId("MenuOption") + ".Items.Count>0");
                sbMenu.AppendLine("&" + this.GetVariableNameFromId("ToolbarOptions") + ".Buttons.Add(&" + this.GetVariableNameFromId("MenuOption") + ")");
                sbMenu.AppendLine("EndIf\n");
            }
            // i>1 means at least one action added security code. For example, two secured actions
            // use indices 1 and 2, leave i at 3, and trigger a single authorization call for the
            // whole list.
            if (i > 1)
            {
                sb.AppendLine("SELDAZOIsAuthorizedActivityList.Call(&" + FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList") + ")");
            }
            sb.AppendLine(sbMenu.ToString());
            return sb.ToString();
        }

        // This node adds no parameters of its own to generated methods.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        // True in gxui mode or when the parent is a BaseGridNode.
        public bool HandlesActionInitialization
        {
            get { return (Render != RenderEnum.Default) || (Parent is BaseGridNode); }
        }

        // Action invocation is handled here only outside Default render, through the ExecuteAction
        // event.
        public bool HandlesActionInvocation
        {
            get
            {
                return Render != RenderEnum.Default;
            }
        }

        // In gxui mode it emits no security code, leaves the index unchanged and returns false,
        // because LoadOptions already generates the per-item authorization checks. Other modes
        // defer to the base implementation.
        public override bool GetSecurityCode(int beforeIndex, out string loadSDT,
            out string checkPermission, out int afterIndex)
        {
            if (Render == RenderEnum.gxui)
            {
                loadSDT = String.Empty;
                checkPermission = String.Empty;
                afterIndex = beforeIndex;
                return false;
            }
            return base.GetSecurityCode(beforeIndex, out loadSDT, 
                out checkPermission, out afterIndex);
        }

        // The toolbar mode reports images and tooltips as always rendered; Default leaves them to
        // the individual actions.
        public bool AlwaysRendersImages
        {
            get
            {
                return Render == RenderEnum.gxui;
            }
        }

        public bool  AlwaysRendersTooltips
        {
            get
            {
                return Render == RenderEnum.gxui;
            }
        }

        // Only applies when LayoutSlotName is set and the parent is a LayoutContentNode. It looks
        // up the actions slot with a matching InternalName and returns null when there is no slot
        // name, the parent is of another type, or no slot matches. The three methods below repeat
        // this lookup, so any change to it must be made in all four.
        internal Jalnora.SELDAZO.ObjectDesigner.Types.ClassType GetLayoutDefinedButtonClassValue()
        {
            if (!string.IsNullOrEmpty(this.LayoutSlotName) && this.Parent is LayoutContentNode)
            {
                LayoutDefinitionActionsNode node = ((LayoutContentNode)this.Parent).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && 
                    ((LayoutDefinitionActionsNode)c).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
                if (node != null)
                {
                    return node.DefaultButtonClass;
                }
            }
            return null;
        }

        internal Jalnora.SELDAZO.ObjectDesigner.Types.ClassType GetLayoutDefinedImageClassValue()
        {
            if (!string.IsNullOrEmpty(this.LayoutSlotName) && this.Parent is LayoutContentNode)
            {
                LayoutDefinitionActionsNode node = ((LayoutContentNode)this.Parent).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && 
                    ((LayoutDefinitionActionsNode)c).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
                if (node != null)
                {
                    return node.DefaultImageClass;
                }
            }
            return null;
        }

        internal Jalnora.SELDAZO.ObjectDesigner.Types.ClassType GetLayoutDefinedTextClassValue()
        {
            if (!string.IsNullOrEmpty(this.LayoutSlotName) && this.Parent is LayoutContentNode)
            {
                LayoutDefinitionActionsNode node = ((LayoutContentNode)this.Parent).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && 
                    ((LayoutDefinitionActionsNode)c).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
                if (node != null)
                {
                    return node.DefaultTextClass;
                }
            }
            return null;
        }

        // Same slot lookup as the class-value methods, returning the slot's default action type as
        // an object, or null.
        internal Object GetDefaultActionType()
        {
            if (!string.IsNullOrEmpty(this.LayoutSlotName) && this.Parent is LayoutContentNode)
            {
                LayoutDefinitionActionsNode node = ((LayoutContentNode)this.Parent).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && 
                    ((LayoutDefinitionActionsNode)c).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
                if (node != null)
                {
                    return node.DefaultType;
                }
            }
            return null;
        }
        public override int GetHelpPageId()
        {
            return 19921;
        }
    }
}
#pragma warning restore 1591

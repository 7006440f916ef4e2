/*
 * Groups action children under one designer node and renders them into a web panel form in one of
 * two styles chosen by the Render property. Default renders an HTML table with left-region and
 * right-region cells, while gxui renders a single toolbar user control bound to an SDT variable
 * that generated event code fills. For the responsive abstract form, GetAbstractWebForm builds a
 * responsive table with one inner table per region, and the ApplyTransformation methods parse that
 * markup and inject it into the layout slot matched by LayoutSlotName. In gxui mode, Initialize
 * emits a call to the LoadOptions subroutine at Start, GenerateLoadOptionsCode fills the variables
 * declared by GetVariables, and GenerateExecuteActionCode dispatches the pressed button id to each
 * action's code. The grid-associated helpers merge the child actions with the parent grid's
 * enabled export actions and filter them by position.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers;
using Artech.Common.Helpers.IO;
using Artech.Common.Helpers.Structure;
using Artech.Core;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Tools;
using Jalnora.SELDAZO.Common.UITypeEditors;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using Genexus = Artech.Genexus.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("ActionsToolbar", ControlType_Enum.Table, ControlVisibilityType_Enum.PartOnly, "{InternalName}_Toolbar", false)]
    [VariableDef("MenuOption", VariableVisibilityType_Enum.Always, "{InternalName}_ToolbarMenu", true)]
    [VariableDef("ToolbarOptions", VariableVisibilityType_Enum.Always, "{InternalName}_ToolbarOptions", true)]
    [VariableDef("ToolbarOption", VariableVisibilityType_Enum.Always, "{InternalName}_ToolbarOption", true)]
    [ControlDef("ActionsContainerTableRight", ControlType_Enum.Table, ControlVisibilityType_Enum.PartOnly, "ActionsContainerTableRight_{InternalName}", true)]
    [ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.PartOnly, "ResponsiveTable_ContainerNode_{InternalName}", true)]
    [ControlDef("ActionsContainerTableLeft", ControlType_Enum.Table, ControlVisibilityType_Enum.PartOnly, "ActionsContainerTableLeft_{InternalName}", true)]
    [NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [MethodDef("ExecuteAction", MethodType_Enum.Event, MethodVisibilityType_Enum.PartOnly, "{InternalName}_Toolbar.ButtonPressed", true)]
    [MethodDef("LoadOptions", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.PartOnly, "'E_LoadOptions({InternalName})'", true)]
    public partial class ActionsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IInitialize, IVariablesGenerator, INodeIsVisibleProperty, IMethodsGenerator, IDynamicLayoutContentNode
    {
        // Resolved lazily. A value assigned through the setter wins; otherwise the direct Parent
        // is used and cached when it is a GridNode. When the parent is not a grid the field stays
        // null, so the type check is repeated on every read and a grid further up the tree is
        // never found.
        internal GridNode ParentGridNode
        {
            get
            {
                if (_parentGridNode != null) return _parentGridNode;

                if (this.Parent is GridNode)
                {
                    _parentGridNode = (GridNode)Parent;
                }

                return _parentGridNode;
            }
            set
            {
                _parentGridNode = value;
            }
        }

        // Holds only direct ActionNode children. Actions nested inside ActionGroupNode children
        // are not included here, unlike the descendant search in GenerateExecuteActionCode.
        public IEnumerable<ActionNode> Actions
        {
            get
            {
                return GetChildrenByType<ActionNode>();
            }
        }

        #region Property

        // Stored in the node's property bag under the key "Render", so the getter and setter
        // strings must match. Almost every generator below branches on it, and IsVisibleProperty
        // decides whether it appears in the property grid.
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
                SetPropertyValue("Render", value);
            }
        }

        // Names the LayoutDefinitionActionsNode slot in the layout definition that this node
        // fills. ApplyTransformation, AddControlsToTransformationMap and the GetLayoutDefined
        // lookups match it against the slot's InternalName. When it is empty, those lookups return
        // null.
        [NodePropertyDefinition]
        [DefaultValue("")]
        [ReadOnly(true)]
        public string LayoutSlotName
        {
            get
            {
                return GetPropertyValue<string>("LayoutSlotName");
            }
            set
            {
                SetPropertyValue("LayoutSlotName", value);
            }
        }
        #endregion

        #region "BaseDesignerNode Members"

        // Only "Render" has a resolver here, and it is hidden when the root web form uses the CS
        // generator. Any other property name throws WebPanelDesignerException carrying the name
        // and this node's Path, so a new property with a visible resolver needs its own branch
        // here.
        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "Render")
            {
                WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
                return webFormNode.WebFormGenerator != WebFormGenerators_Enum.CS;
            }
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        // Contributes only to the Start event; every other event type yields an empty string. In
        // gxui mode it emits a Do of the subroutine name resolved from the LoadOptions MethodDef,
        // so the toolbar SDT is filled before the form is shown.
        string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            StringBuilder sb = new StringBuilder();
            switch (event_type)
            {
                case Event_Type.Start:
                    {
                        if (Render == RenderEnum.gxui)
                        {
                            sb.AppendLine("Do " + GetEventNameFromId("LoadOptions"));
                        }
                        break;
                    }
            }

            return sb.ToString();
        }

        #endregion

        // Declares variables only in gxui mode, lazily through yield: one gxuiToolbar for
        // ToolbarOptions and two gxuiToolbarItem for ToolbarOption and MenuOption. The ids match
        // the VariableDef attributes on the class. Default mode yields nothing. The code expects
        // varPart.KBObject to be a WebPanel.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varPart)
        {
            if (Render == RenderEnum.gxui)
            {
                WebPanel webPanel = varPart.KBObject as WebPanel;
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

        // Returns an empty string when the node has no children. Otherwise it emits one full-width
        // responsive table row with the left-region cell first and the right-region cell second.
        // Each cell is added only if its region has actions, so two left actions and no right ones
        // give one cell holding an inner table with two cells.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            if (!Children.Any())
            {
                return sb.ToString();
            }

            sb.Append(WebLayoutHelper.BeginResponsiveTable(sizeWidth: null, controlName: GetControlNameFromId("ActionsContainerResponsiveTable"), tableClasses: "LanviRaTable_FullWidth"));
            sb.Append(WebLayoutHelper.BeginTableRow());

            AddActionsByRegion("ActionsContainerTableLeft", ref sb, webFormPart, Region_Enum.Left);
            AddActionsByRegion("ActionsContainerTableRight", ref sb, webFormPart, Region_Enum.Right);

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());

            return sb.ToString();
        }

        private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
        {
            // Every child is expected to implement IWebFormAction, because Region is read through
            // an as-cast. The query is deferred and is evaluated twice: once by Count() and once
            // by the foreach.
            IEnumerable<BaseDesignerNode> actionsInRegion = Children.Where(action => (action as IWebFormAction).Region == region);

            string tableClass = "LanviRaTableActionsLeftContainer";

            if (region == Region_Enum.Right)
            {
                tableClass = "SELDAZOTableActionsRightContainer";
            }

            // A region with no actions is skipped entirely, so no empty outer cell or inner table
            // is written.
            if (actionsInRegion.Count() > 0)
            {
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.BeginTable(controlName: GetControlNameFromId(tableConstant), tableClasses: tableClass));
                sb.Append(WebLayoutHelper.BeginTableRow());

                // Each action gets its own cell and supplies its own markup through
                // IAbstractWebFormGenerator.
                foreach (IWebFormAction action in actionsInRegion.OfType<IWebFormAction>())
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

        // Compares the Position string of direct ActionNode children only and stops at the first
        // match. It returns false when none matches.
        public bool HasActionWithPosition(string region)
        {
            if (Actions != null)
            {
                return Actions.FirstOrDefault(action => action.Position == region) != null;
            }

            return false;
        }

        // Combines the children that implement IWebFormAction with the parent grid's enabled
        // export generators when a grid parent exists. Union drops duplicates by default equality,
        // and the whole result stays lazy until it is enumerated.
        public IEnumerable<IWebFormAction> GetAllIWebFormActions()
        {
            IEnumerable<IWebFormAction> result = Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>();

            if (GetEnabledStandardActions() != null)
            {
                result = result.Union(GetEnabledStandardActions());
            }

            return result;
        }

        public IEnumerable<IWebFormAction> GetActionsWithPosition(string position)
        {
            return this.GetAllIWebFormActions().Where(c => c.Position == position);
        }

        // Returns null rather than an empty sequence when there is no parent grid, which is why
        // callers test for null. Only export generators whose ShouldBeGenerated is true are
        // returned.
        public IEnumerable<IWebFormAction> GetEnabledStandardActions()
        {
            GridNode parentGrid = this.ParentGridNode;
            if (parentGrid == null)
            {
                return null;
            }
            return parentGrid.ExportGenerators.List.Where(x => x.ShouldBeGenerated);
        }

        // Orphans are actions whose Position is not listed in the layout object's
        // AvailableActionsRegions. GenerateAbstractWebFormForGridAssociatedActions appends them to
        // the left grid-associated region so they still appear in the form.
        public IEnumerable<IWebFormAction> GetOrphanActions(LayoutObject layoutObject)
        {
            return this.GetAllIWebFormActions().Where(c => !layoutObject.AvailableActionsRegions.Contains(c.Position));
        }

        // Builds one table for a single position, keeping only actions with ShouldBeGenerated. The
        // "Grid-Associated (Left)" position also receives the orphan actions. It returns null
        // rather than an empty string when nothing remains, so a caller can leave out the
        // container. For example, one generated action at the requested position yields a one-row
        // table with one cell of cellClass.
        public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject)
        {
            IEnumerable<IWebFormAction> actionsInRegion = this.GetActionsWithPosition(position).Where(x => x.ShouldBeGenerated);

            if (position == "Grid-Associated (Left)")
            {
                actionsInRegion = actionsInRegion.Concat(this.GetOrphanActions(layoutObject));
            }

            if (!actionsInRegion.Any())
            {
                return null;
            }

            StringBuilder sb = new StringBuilder();
            sb.Append(WebLayoutHelper.BeginTable(controlName: controlName, tableClasses: actionTableClass));
            sb.Append(WebLayoutHelper.BeginTableRow());

            foreach (IWebFormAction action in actionsInRegion)
            {
                sb.Append(WebLayoutHelper.BeginTableCell(null, cellClass));
                sb.Append((action as IAbstractWebFormGenerator).GetAbstractWebForm(webFormPart));
                sb.Append(WebLayoutHelper.EndTableCell());
            }
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
                    
            return sb.ToString();
        }

        // In Default mode this always writes a two-cell row: left-region actions go in the first
        // cell and right-region actions in the right-aligned second cell. Both cells are written
        // even when empty, and each child must implement IWebFormAction and IWebFormGenerator.
        // gxui mode writes a single self-closing toolbar tag. Any other Render value returns an
        // empty string.
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            if (Render == RenderEnum.Default)
            {
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(String.Empty, "Table_Basic_Widht100Percent"));
                sb.Append("<TR>");
                sb.Append("<TD>");

                foreach (IWebFormAction action in Children)
                {
                    if (action.Region != Region_Enum.Left) continue;
                    sb.Append((action as IWebFormGenerator).GetWebForm(webFormPart));
                }

                sb.Append("</TD>");
                sb.Append("<TD align=\"right\">");

                foreach (IWebFormAction action in Children)
                {
                    if (action.Region != Region_Enum.Right) continue;
                    sb.Append((action as IWebFormGenerator).GetWebForm(webFormPart));
                }

                sb.Append("</TD>");
                sb.Append("</TR>");
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
            }
            else if (Render == RenderEnum.gxui)
            {
                sb.AppendFormat("<gxgxui.Toolbar {0} />", getGxUIToolbarPropertiesString());
            }
            return sb.ToString();
        }

        // ControlName comes from the ActionsToolbar ControlDef. Data binds to the ToolbarOptions
        // variable, and the ampersand prefix is written as "&amp;" so the attribute stays valid
        // XML. Each attribute ends with a space to separate it from the next.
        private string getGxUIToolbarPropertiesString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(string.Format("ControlName=\"{0}\" ", GetControlNameFromId("ActionsToolbar")));
            sb.AppendFormat("Data=\"&amp;{0}\" ", GetVariableNameFromId("ToolbarOptions"));
            sb.Append("Width=\"100%\" ");

            return sb.ToString();
        }

        // Runs only when at least one direct ActionNode child exists; a node holding only groups
        // is skipped. The abstract form must parse as a single-rooted XML document. Its root's
        // InnerXml, the responsive table content without its wrapper, replaces the content of
        // every node matched by the slot's XPath. The id on that node is then set to the
        // responsive table name. The slot named by LayoutSlotName must exist, because the lookup
        // result is cast and dereferenced directly.
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            string abstractWebFormForAction;

            if (this.GetChildrenByType<ActionNode>().Any())
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(this.GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
                abstractWebFormForAction = doc.DocumentElement.InnerXml;

                LayoutDefinitionActionsNode actionsLayoutNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

                foreach (XmlNode node in xml.SelectNodes(actionsLayoutNode.AttributesTableXpathSearchExpression))
                {
                    WebLayoutHelper.SetProperty(node, "id", GetControlNameFromId("ActionsContainerResponsiveTable"));
                    node.InnerXml = abstractWebFormForAction;
                }
            }
        }

        // Uses the same flow with GetWebForm output and writes a controlName attribute instead of
        // id. In gxui mode the OuterXml is kept because the root element is the toolbar tag
        // itself. In Default mode only the InnerXml is kept, which drops the outer table wrapper.
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            string abstractWebFormForAction;

            if (this.GetChildrenByType<ActionNode>().Any())
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
                abstractWebFormForAction = Render == RenderEnum.gxui ? doc.DocumentElement.OuterXml : doc.DocumentElement.InnerXml;

                LayoutDefinitionActionsNode actionsLayoutNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

                foreach (XmlNode node in htmlForm.SelectNodes(actionsLayoutNode.AttributesTableHTMLXpathSearchExpression))
                {
                    WebLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("ActionsContainerResponsiveTable"));
                    node.InnerXml = abstractWebFormForAction;
                }
            }
        }

        // Maps the slot's AttributesTable control name to this node's responsive table name,
        // overwriting any earlier entry for that key. The variable maps are left untouched.
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionActionsNode actionsLayoutNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            controlNameMap[actionsLayoutNode.GetControlNameFromId("AttributesTable")] = this.GetControlNameFromId("ActionsContainerResponsiveTable");
        }

        // Appends the lines that create one toolbar item. When the action returns security code,
        // that code goes to securityChecksb and the item lines are wrapped in an If on
        // ActivityList.Item(n).IsAuthorized, where n is the incoming index, and the outgoing index
        // is one higher. For example, a secured action entering with 1 uses Item(1) and leaves 2,
        // while an unsecured action leaves 1 unchanged. addToMainMenu chooses between
        // ToolbarOptions.Buttons and MenuOption.Items.
        private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, string tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
        {
            string cmd = ac.GenerateSecuritySDTLoadCode();
            bool isAuthorizedGroup = cmd != null;
            nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;

            if (isAuthorizedGroup)
            {
                securityChecksb.AppendLine("//Check action security before loading");
                securityChecksb.Append(cmd);
                sbLoadUserControlSDT.AppendLine(string.Format("If &{0}.Item({1}).IsAuthorized", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore));
                nextSecurityActivityIndexAfter = nextSecurityActivityIndexAfter + 1;
                tabs = tabs + "\t";
            }

            // ToolbarOption is recreated for each action before its fields are set, so each Add
            // receives a fresh item. The Id is the action's InternalName, which
            // GenerateExecuteActionCode later compares against ButtonPressedId.
            sbLoadUserControlSDT.AppendLine(string.Concat("&", this.GetVariableNameFromId("ToolbarOption"), " = new()"));
            sbLoadUserControlSDT.AppendLine(string.Concat("&", this.GetVariableNameFromId("ToolbarOption"), ".Id = !\"", ac.InternalName, "\""));
            sbLoadUserControlSDT.AppendLine(string.Concat("&", this.GetVariableNameFromId("ToolbarOption"), ".Text = \"", ac.Caption, "\""));
            sbLoadUserControlSDT.AppendLine(string.Concat("&", this.GetVariableNameFromId("ToolbarOption"), ".Type = gxuiToolbarItemTypes.Button"));

            // An icon is set only for Image-type actions, using the image's name in the model
            // followed by .Link().
            if (ac.Type == ActionTypeEnum.Image)
            {
                sbLoadUserControlSDT.AppendLine(string.Concat("&", this.GetVariableNameFromId("ToolbarOption"), ".Icon = ", (ac.Image.GetName(this.FormDesignerPart.Model)), ".Link()"));
            }

            if (addToMainMenu)
            {
                sbLoadUserControlSDT.AppendLine(string.Concat("&", this.GetVariableNameFromId("ToolbarOptions"), ".Buttons.Add(&", this.GetVariableNameFromId("ToolbarOption"), ")"));
            }
            else
            {
                sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + ".Items.Add(&" + this.GetVariableNameFromId("ToolbarOption") + ")");
            }

            if (isAuthorizedGroup)
            {
                sbLoadUserControlSDT.AppendLine("EndIf");
            }
        }

        // In gxui mode this emits a Do Case with one Case per ActionNode found by the ".//Action"
        // search. That search reaches descendants, so actions inside groups are dispatched as
        // well. Each Case compares the toolbar's ButtonPressedId with the action's InternalName
        // and then inlines the action's main method content. In Default mode it returns null.
        [BaseDesignerNodeMethodImplementer("ExecuteAction")]
        public string GenerateExecuteActionCode()
        {
            if (Render == RenderEnum.gxui)
            {
                StringBuilder result = new StringBuilder();
                result.AppendLine("Do Case");
                foreach (ActionNode ac in this.SelectElements<ActionNode>(".//Action"))
                {
                    result.AppendLine(string.Format("Case {0}.ButtonPressedId = \"{1}\"", this.GetControlNameFromId("ActionsToolbar"), ac.InternalName));
                    result.AppendLine(ac.GenerateMainMethodContentForAction());
                }
                result.AppendLine("Endcase");
                return result.ToString();
            }

            return null;
        }

        // Runs for any Render value other than Default. The order is: reset ToolbarOptions, add
        // direct actions as top-level buttons, then add each group as a menu of its direct
        // actions. One security index is threaded through every call, starting at 1, so secured
        // actions take Item(1), Item(2) and so on in the order they are emitted.
        [BaseDesignerNodeMethodImplementer("LoadOptions")]
        public string GenerateLoadOptionsCode()
        {
            StringBuilder sbSecurityChecks = new StringBuilder();
            StringBuilder sbLoadUserControlSDT = new StringBuilder();
            int nextSecurityActivityIndex = 1;

            if (Render != RenderEnum.Default)
            {
                sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOptions") + " = new()");

                foreach(ActionNode ac in this.GetChildrenByType<ActionNode>()){
                    addActionToLoadEvent(ac, sbSecurityChecks, sbLoadUserControlSDT, string.Empty, nextSecurityActivityIndex, true, out nextSecurityActivityIndex); 
                }
                
                foreach (ActionGroupNode acg in this.GetChildrenByType<ActionGroupNode>())
                {
                    // MenuOption is reset for each group, so items from the previous group do not
                    // carry over.
                    sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("MenuOption") + " = new()");
                    sbLoadUserControlSDT.AppendLine(String.Concat("&", GetVariableNameFromId("MenuOption"), ".Id = !\"", acg.InternalName, "\""));
                    sbLoadUserControlSDT.AppendLine(String.Concat("&", GetVariableNameFromId("MenuOption"), ".Text = \"", acg.Caption, "\""));
                    sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("MenuOption") + ".Type = gxuiToolbarItemTypes.Menu");

                    foreach (ActionNode ac in acg.GetChildrenByType<ActionNode>())
                    {
                        int nextSecurityActivityIndexBefore = nextSecurityActivityIndex;
                        addActionToLoadEvent(ac, sbSecurityChecks, sbLoadUserControlSDT, string.Empty, nextSecurityActivityIndexBefore, false, out nextSecurityActivityIndex);
                    }

                    // Only add Toolbars option if it has at least one child
                    sbLoadUserControlSDT.AppendLine("If &" + GetVariableNameFromId("MenuOption") + ".Items.Count>0");
                    sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOptions") + ".Buttons.Add(&" + GetVariableNameFromId("MenuOption") + ")");
                    sbLoadUserControlSDT.AppendLine("EndIf\n");
                }
                
                // The index ends at one more than the number of secured actions. With two secured
                // actions it reaches 3, so the authorization call is emitted once; with none it
                // stays at 1 and the call is skipped.
                if (nextSecurityActivityIndex > 1)
                {
                    sbSecurityChecks.AppendLine("SELDAZOIsAuthorizedActivityList.Call(&" + this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList") + ")");
                }

                // The load code is appended after the checks and the authorization call, so
                // ActivityList is filled before the If tests that read it.
                sbSecurityChecks.AppendLine(sbLoadUserControlSDT.ToString());
                return sbSecurityChecks.ToString();
            }
            return null;
        }

        #region BaseDesignerNodeMethodImplementerAttribute Implementation
        // Generated methods declare no parameters.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // Parameters a user adds to these generated methods are not kept.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }
        #endregion

        // True when Render is not Default or when the direct parent is a BaseGridNode.
        public bool HandlesActionInitialization
        {
            get { return Render != RenderEnum.Default || this.Parent is BaseGridNode; }
        }

        // True only when Render is not Default.
        public bool HandlesActionInvocation
        {
            get { return Render != RenderEnum.Default; }
        }

        // The out values are preset, so the gxui branch returns false with empty strings and
        // afterIndex equal to beforeIndex. In that mode the security checks are generated inside
        // GenerateLoadOptionsCode instead. Other modes defer to the base implementation.
        public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            checkPermission = string.Empty;
            loadSDT = string.Empty;
            afterIndex = beforeIndex;

            if (Render == RenderEnum.gxui)
            {//If Render is gxui no need to check security in relation to actions with Type = User (isAuthorized).
                return false;
            }

            return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);
        }

        // True only in gxui mode.
        public bool AlwaysRendersImages { get { return Render == RenderEnum.gxui; } }

        // True only in gxui mode.
        public bool AlwaysRendersTooltips { get { return Render == RenderEnum.gxui; } }

        // Looks up a slot only when the parent is a LayoutContentNode and LayoutSlotName is set.
        // It takes the first LayoutDefinitionActionsNode child whose InternalName matches and
        // returns its DefaultButtonClass, or null when no slot is found. The next three methods
        // repeat this lookup and differ only in the slot property they read.
        internal ClassType GetLayoutDefinedButtonClassValue()
        {
            if (this.Parent is LayoutContentNode && !string.IsNullOrEmpty(this.LayoutSlotName))
            {
                LayoutDefinitionActionsNode actionsLayoutNode = ((LayoutContentNode)this.Parent).GetLayoutDefinitionUIElements().Children
                                                                    .FirstOrDefault(c => c is LayoutDefinitionActionsNode
                                                                                        && ((LayoutDefinitionActionsNode)c).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
                if (actionsLayoutNode != null)
                {
                    return actionsLayoutNode.DefaultButtonClass;
                }
            }

            return null;
        }

        // Returns the matched slot's DefaultImageClass, or null when there is no LayoutContentNode
        // parent, no slot name or no matching slot.
        internal ClassType GetLayoutDefinedImageClassValue()
        {
            if (this.Parent is LayoutContentNode && !string.IsNullOrEmpty(this.LayoutSlotName))
            {
                LayoutDefinitionActionsNode actionsLayoutNode = ((LayoutContentNode)this.Parent).GetLayoutDefinitionUIElements().Children
                                                                    .FirstOrDefault(c => c is LayoutDefinitionActionsNode
                                                                                        && ((LayoutDefinitionActionsNode)c).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
                if (actionsLayoutNode != null)
                {
                    return actionsLayoutNode.DefaultImageClass;
                }
            }

            return null;
        }

        // Returns the matched slot's DefaultTextClass, or null under the same conditions as the
        // lookups above.
        internal ClassType GetLayoutDefinedTextClassValue()
        {
            if (this.Parent is LayoutContentNode && !string.IsNullOrEmpty(this.LayoutSlotName))
            {
                LayoutDefinitionActionsNode actionsLayoutNode = ((LayoutContentNode)this.Parent).GetLayoutDefinitionUIElements().Children
                                                                    .FirstOrDefault(c => c is LayoutDefinitionActionsNode
                                                                                        && ((LayoutDefinitionActionsNode)c).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
                if (actionsLayoutNode != null)
                {
                    return actionsLayoutNode.DefaultTextClass;
                }
            }

            return null;
        }

        // Returns the matched slot's DefaultType as an untyped object, or null when no slot is
        // found.
        internal object GetDefaultActionType()
        {
            if (this.Parent is LayoutContentNode && !string.IsNullOrEmpty(this.LayoutSlotName))
            {
                LayoutDefinitionActionsNode actionsLayoutNode = ((LayoutContentNode)this.Parent).GetLayoutDefinitionUIElements().Children
                                                                    .FirstOrDefault(c => c is LayoutDefinitionActionsNode
                                                                                        && ((LayoutDefinitionActionsNode)c).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
                if (actionsLayoutNode != null)
                {
                    return actionsLayoutNode.DefaultType;
                }
            }

            return null;
        }

        // Returns a constant help page id for this node type.
        public override int GetHelpPageId()
        {
            return 19921;
        }
    }
}
